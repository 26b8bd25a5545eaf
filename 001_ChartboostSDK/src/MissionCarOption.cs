/*
 * Three missions count cars that pass a MissionCarParam filter: cars consumed by a fusion, cars
 * repaired, and runs started with a matching car. Each one subscribes to its game event before
 * calling the base registration and unsubscribes the same way. Each also stores the filter under
 * the "Param" key of its custom data, so a saved mission can be rebuilt with the same filter. The
 * fuse and repair missions listen to global events, while the race mission gets its run start
 * through the OnGameStart override instead of an event.
 */
using System.Collections;
using System.Collections.Generic;

public class MissionFuseCar : MissionNonInGame
{
    MissionCarParam _param;
    public MissionFuseCar(MissionConfig config, float objective, MissionCarParam param, string rewardId) : base(config, objective, rewardId)
    {
        _param = param;
    }

    public override string GetDescription()
    {
        return _param.GetFullDescription("txt_missionFuseCar", "txt_missionFuseCarPlurial", Objective);
    }

    public override void RegisterEvents()
    {
        GameEvents.CarFusedEvent += OnCarFused;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.CarFusedEvent -= OnCarFused;
        base.UnRegisterEvents();
    }

    /// <summary>
    /// Only the cars in fusedCars are tested; baseCar, the price and the before-values are ignored.
    /// Example: fusing three cars of which two match adds 2 to Progress but sends a single progress
    /// update.
    /// </summary>
    private void OnCarFused(LootItemAmount price, CarProfile baseCar, List<CarProfile> fusedCars, int levelBefore, float ratingBefore)
    {
        bool hasFused = false;
        if(fusedCars != null)
        {
            fusedCars.ForEach(c => {
                if (_param.IsMatching(c))
                {
                    Progress++;
                    hasFused = true;
                }
            });
            // The update fires only if at least one car matched, and a null list changes nothing.
            if(hasFused)
            {
                OnProgressUpdate();
            }
        }
    }

    public override Hashtable GetCustomData()
    {
        Hashtable customData = base.GetCustomData();
        // The filter is written as its own JSON value so SetCustomData can read it back with
        // FromJson.
        customData["Param"] = _param.ToJson();
        return customData;
    }

    public override void SetCustomData(Hashtable customData)
    {
        _param = MissionCarParam.FromJson(JsonUtil.ExtractHashtable(customData, "Param", null));
        base.SetCustomData(customData);
    }
}

public class MissionRepairCar : MissionNonInGame
{
    MissionCarParam _param;
    public MissionRepairCar(MissionConfig config, float objective, MissionCarParam param, string rewardId) : base(config, objective, rewardId)
    {
        _param = param;
    }

    public override string GetDescription()
    {
        return _param.GetFullDescription("txt_missionRepairCar", "txt_missionRepairCarPlurial", Objective);
    }

    public override void RegisterEvents()
    {
        GameEvents.CarRepairedEvent += OnCarRepaired;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.CarRepairedEvent -= OnCarRepaired;
        base.UnRegisterEvents();
    }

    private void OnCarRepaired(LootItemAmount price, CarProfile car)
    {
        // One matching repaired car adds exactly one to Progress; the price is not used.
        if(_param.IsMatching(car))
        {
            Progress++;
            OnProgressUpdate();
        }
    }

    public override Hashtable GetCustomData()
    {
        Hashtable customData = base.GetCustomData();
        customData["Param"] = _param.ToJson();
        return customData;
    }

    public override void SetCustomData(Hashtable customData)
    {
        _param = MissionCarParam.FromJson(JsonUtil.ExtractHashtable(customData, "Param", null));
        base.SetCustomData(customData);
    }
}

public class MissionRaceWithCar : MissionInGame
{
    MissionCarParam _param;
    public MissionRaceWithCar(MissionConfig config, float objective, MissionCarParam param, string rewardId) : base(config, objective, rewardId)
    {
        _param = param;
    }

    public override string GetDescription()
    {
        return _param.GetFullDescription("txt_missionRaceWithCar", "txt_missionRaceWithCarPlurial", Objective);
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        base.UnRegisterEvents();
    }

    public override void OnGameStart(GameSetup setup)
    {
        // MissionsManager calls this for every current mission when a run starts, so each run
        // begun with a matching car counts once.
        if(_param.IsMatching(setup.Car))
        {
            Progress++;
            OnProgressUpdate();
        }
    }

    public override Hashtable GetCustomData()
    {
        Hashtable customData = base.GetCustomData();
        customData["Param"] = _param.ToJson();
        return customData;
    }

    public override void SetCustomData(Hashtable customData)
    {
        _param = MissionCarParam.FromJson(JsonUtil.ExtractHashtable(customData, "Param", null));
        base.SetCustomData(customData);
    }
}
