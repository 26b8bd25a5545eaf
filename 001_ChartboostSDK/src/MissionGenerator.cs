/*
 * Builds missions from database configs. CreateNewMission scans from a random start, wrapping
 * around, for a config whose type and id are not already in use. CreateMission builds a mission
 * from a saved id. Both go through Create, which scales the objective and the reward tier with the
 * player's level plus a random offset. Create then hands off to a per-type factory that rounds the
 * objective and constructs the subclass. ClampObjective keeps loaded objectives inside a config's
 * range, and failures return null.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionGenerator : AutoSingleton<MissionGenerator>
{
    public MissionGenerator()
    {}

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    /// <summary>
    /// Returns null when no unused config is left or the list is already full, so callers must
    /// check the result.
    /// </summary>
    public Mission CreateNewMission(List<Mission> currentMissions)
    {
        var configMission = GetNewMissionConfig(currentMissions);
        if (configMission.ID != MissionConfig.Invalid.ID) {
            return Create(configMission);
        } else {
            return null; // No More Mission Available to Add
        }
    }

    /// <summary>
    /// An unparsable id becomes MissionType.invalid before the config lookup.
    /// </summary>
    public static Mission CreateMission(string missionId)
    {
        var missionType = EnumUtil.Parse<MissionType>(missionId, MissionType.invalid);
        var config = Databases.MissionDB.GetConfig(missionType);
        return Create(config);
    }

    private static Mission Create(MissionConfig config)
    {
        if (config.ID != MissionType.invalid) {
            var minObj = config.ObjectiveMin;
            var maxObj = config.ObjectiveMax;
            var levelMax = config.LevelMax;
            // Random.Range with int bounds excludes the upper bound, so the level is jittered by
            // -2 to +2 and missions created at the same level vary.
            var currLevel = AutoSingleton<PlayerLevelManager>.Instance.Current.Level + Random.Range(-2, 3);
            // Fraction of LevelMax, clamped to 0..1. Low or negative jittered levels get the
            // minimum, and levels past LevelMax get the maximum.
            var levelPerc = Mathf.Clamp01((float)currLevel / levelMax);
            // Linear Interpolation For Mission Objective
            var objective = Mathf.Lerp(minObj, maxObj, levelPerc);
            // Rewards are categorized per level
            var rewardIndex = -1;
            // Worked example: level 10 with +1 jitter and a LevelMax of 20 gives 0.55. With
            // ObjectiveMin 500 and ObjectiveMax 3000 the objective is 1875, which the distance
            // factory rounds to 1900. With four reward ids, (int)(0.55 * 4) = 2 picks the third
            // id; at 1.0 the index would be 4, so the clamp holds it at 3.
            if (config.RewardsIds.Count > 0) {
                rewardIndex = Mathf.Clamp((int)(levelPerc * config.RewardsIds.Count), 0, (config.RewardsIds.Count - 1));
            }
            // Create a reward Id according to the mission's reward id list and the player's level
            if (rewardIndex >= 0 && rewardIndex < config.RewardsIds.Count) {
                // Reached only when at least one reward id exists. With none, rewardIndex stays -1
                // and Create falls through to the warning.
                string rewardId = config.RewardsIds[rewardIndex];
                // Create a specific mission
                switch (config.ID) {
                    case MissionType.distance:
                        return CreateMissionDistance(config, objective, rewardId);
                    case MissionType.distanceSingleRun:
                        return CreateMissionDistanceSingleRun(config, objective, rewardId);
                    case MissionType.bucksSingleRun:
                        return CreateMissionBucksSingleRun(config, objective, rewardId);
                    case MissionType.bucks:
                        return CreateMissionBucks(config, objective, rewardId);
                    case MissionType.tokensSingleRun:
                        return CreateMissionTokensSingleRun(config, objective, rewardId);
                    case MissionType.tokens:
                        return CreateMissionTokens(config, objective, rewardId);
                    case MissionType.slamCount:
                        return CreateMissionSlam(config, objective, rewardId);
                    case MissionType.slamSingleRunCount:
                        return CreateMissionSlamSingleRun(config, objective, rewardId);
                    case MissionType.flipCount:
                        return CreateMissionFlip(config, objective, rewardId);
                    case MissionType.flipSingleRunCount:
                        return CreateMissionFlipSingleRun(config, objective, rewardId);
                    case MissionType.sellCar:
                        return CreateMissionSellCar(config, objective, rewardId);
                    case MissionType.fuseCar:
                        return CreateMissionFuseCar(config, objective, rewardId);
                    case MissionType.repairCar:
                        return CreateMissionRepairCar(config, objective, rewardId);
                    case MissionType.hitMine:
                        return CreateMissionHitMine(config, objective, rewardId);
                    case MissionType.raceWithCar:
                        return CreateRaceWithCar(config, objective, rewardId);
                }
            }
        }
        Debug.LogWarning("Can't create mission " + config.ID);
        return null;
    }

    /// <summary>
    /// Used when loading saved data: a value outside the config range is pulled back, so 5000 with
    /// a range of 500..3000 becomes 3000. An id with no valid config leaves the value unchanged.
    /// </summary>
    public static float ClampObjective(MissionType id, float objective)
    {
        var config = Databases.MissionDB.GetConfig(id);
        if (config.ID != MissionType.invalid) {
            return Mathf.Clamp(objective, config.ObjectiveMin, config.ObjectiveMax);
        } else {
            return objective;
        }
    }

    private static Mission CreateMissionDistance(MissionConfig config, float objective, string rewardId)
    {
        // Rounds to the nearest 100, so 1875 becomes 1900. Mathf.RoundToInt sends exact halves to
        // the even integer, so 1250 becomes 1200.
        objective = Mathf.RoundToInt(objective / 100f) * 100;
        return new MissionDistance(config, objective, rewardId);
    }

    private static Mission CreateMissionDistanceSingleRun(MissionConfig config, float objective, string rewardId)
    {
        objective = Mathf.RoundToInt(objective / 100f) * 100;
        return new MissionDistanceSingleRun(config, objective, rewardId);
    }

    private static Mission CreateMissionBucksSingleRun(MissionConfig config, float objective, string rewardId) {
        // Bucks and token objectives are rounded to multiples of 5, so 37.4 becomes 35.
        objective = Mathf.RoundToInt(objective / 5f) * 5;
        return new MissionLootsSingleRun(config, LootItemFactory.LOOT_BUCK, objective, rewardId);
    }

    private static Mission CreateMissionBucks(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective / 5f) * 5;
        return new MissionLoots(config, LootItemFactory.LOOT_BUCK, objective, rewardId);
    }

    private static Mission CreateMissionTokensSingleRun(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective / 5f) * 5;
        return new MissionLootsSingleRun(config, LootItemFactory.LOOT_TOKEN, objective, rewardId);
    }

    private static Mission CreateMissionTokens(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective / 5f) * 5;
        return new MissionLoots(config, LootItemFactory.LOOT_TOKEN, objective, rewardId);
    }

    private static Mission CreateMissionSlam(MissionConfig config, float objective, string rewardId) {
        // Count-based missions are only rounded to a whole number.
        objective = Mathf.RoundToInt(objective);
        return new MissionSlam(config, objective, rewardId);
    }

    private static Mission CreateMissionSlamSingleRun(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        return new MissionSlamSingleRun(config, objective, rewardId);
    }

    private static Mission CreateMissionFlip(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        return new MissionFlip(config, objective, rewardId);
    }

    private static Mission CreateMissionFlipSingleRun(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        return new MissionFlipSingleRun(config, objective, rewardId);
    }

    private static Mission CreateMissionSellCar(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        // Car missions also get a random category or color target from MissionCarParam.
        return new MissionSellCar(config, objective, MissionCarParam.GetRandomMissionCarParam(), rewardId);
    }

    private static Mission CreateMissionFuseCar(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        return new MissionFuseCar(config, objective, MissionCarParam.GetRandomMissionCarParam(), rewardId);
    }

    private static Mission CreateMissionRepairCar(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        return new MissionRepairCar(config, objective, MissionCarParam.GetRandomMissionCarParam(), rewardId);
    }

    private static Mission CreateMissionHitMine(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        return new MissionHitMine(config, objective, rewardId);
    }

    private static Mission CreateRaceWithCar(MissionConfig config, float objective, string rewardId) {
        objective = Mathf.RoundToInt(objective);
        return new MissionRaceWithCar(config, objective, MissionCarParam.GetRandomMissionCarParam(), rewardId);
    }

    private static bool IsCurrentMissionListFull(List<Mission> currentMissions)
    {
        // The list is treated as full only when its count equals MissionsCountMax.
        return currentMissions.Count == MissionsManager.Instance.MissionsCountMax;
    }

    // Get a mission config that is not present in the mission list
    private static MissionConfig GetNewMissionConfig(List<Mission> currentMissions)
    {
        // Visits each config at most once, starting at a random index and wrapping around, so any
        // free config can be found and the first one found varies. With no configs, or with the
        // list already full, nothing is visited and Invalid is returned.
        var missionConfigs = Databases.MissionDB.GetConfigs();
        var missionCount = missionConfigs.Count;
        // Select a random index to start at
        var configIndex = Random.Range(0, missionCount);
        // Loop through all the mission list, or if the current mission list is of maximum size, break.
        for (int i = 0; i < missionCount && !IsCurrentMissionListFull(currentMissions); i++) {
            var missionConfig = missionConfigs[configIndex];
            // The type check ignores completed missions, but the id check below counts them. A
            // completed mission therefore still blocks its own id while freeing its type for a
            // different id.
            if (!IsCurrentListContainsMissionType(currentMissions, missionConfig.Type)) {
                var sameIdMissions = currentMissions.FindAll((m) => {
                    return m.ID == missionConfig.ID;
                });
                if (sameIdMissions.Count == 0) { // make sure there is no mission of the same id left.
                    return missionConfig;
                }
            }

            // Wraps around: with 5 configs and a start of 3, the visit order is 3, 4, 0, 1, 2.
            configIndex = (configIndex + 1) % missionCount; // Increment loop
        }
        return MissionConfig.Invalid;
    }

    /// <summary>
    /// Determines whether this mission list contains a mission type already (Ex: distance).
    /// </summary>
    private static bool IsCurrentListContainsMissionType(List<Mission> currentMissions, string type)
    {
        foreach (var m in currentMissions) {
            if(!m.Completed && m.Type == type) {
                return true;
            }
        }
        return false;
    }
}
