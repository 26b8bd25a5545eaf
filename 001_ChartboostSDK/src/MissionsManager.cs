/*
 * Keeps the player's current missions, refills them on a fixed clock and persists each mission's
 * state in the profile. Once the crash tutorial is complete, startup reloads saved missions. A
 * one-second coroutine then compares backend UTC time with the next start time and, once that time
 * is reached, replaces every mission. Run start and run end events are forwarded to the missions,
 * and their data is then written back. Collecting a completed mission removes it from the list and
 * the profile and redeems its reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionsManager : DontDestroyAutoSingleton<MissionsManager>
{
    private int _delayBetweenMissionMinutes;
    private List<Mission> _latestCompletedMissions;
    private List<Mission> _currentMissions;
    private MissionsProfile _missionProfile;
    private DateTime _nextMissionsStartTime;

    public int MissionsCountMax { get; private set; }
    public IEnumerable<Mission> LatestCompletedMissions { get { return _latestCompletedMissions; } }



    protected override void OnAwake()
    {
       
       
        base.OnAwake();

        _nextMissionsStartTime = DateTime.MinValue;
        // The defaults are five missions and a 1440-minute delay when the key-value store has no
        // entry.
        MissionsCountMax = Databases.KeyValueDB.Get(KeyValues.MISSIONS_COUNT_MAX, 5);
        _delayBetweenMissionMinutes = Databases.KeyValueDB.Get(KeyValues.MISSIONS_RESET_MINUTES, 1440);

        _currentMissions = new List<Mission>();
        _latestCompletedMissions = new List<Mission>();
        _missionProfile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.Missions;
       
        // The order matters: saved missions load, the next start comes from the saved generation
        // time, and CheckMissions then replaces them at once if that time has passed. A profile
        // that never generated missions still holds DateTime.MinValue, so its next start is
        // already past.
        if (AreMissionsReady())
        {
            Load();
            _nextMissionsStartTime = _missionProfile.GenerationTime.Value.AddMinutes(_delayBetweenMissionMinutes);
            CheckMissions();
            UpdateNextMissionsStartTime();
        }

        StartCoroutine(TimerCR());
    }

    void UpdateNextMissionsStartTime()
    {
        if(AreMissionsReady())
        {
            DateTime now = AutoSingleton<BackendTime>.Instance.GetUtcTime();

            // Time is split into slots of the delay length, counted from UTC midnight. Example: a
            // delay of 360 at 13:30 gives 810 minutes, and 810 / 360 truncates to 2, so the slot
            // starts at 12:00 and the next missions start at 18:00. With the default 1440, the
            // slot always starts at midnight.
            int minutes = ((int)(now.TimeOfDay.TotalMinutes / _delayBetweenMissionMinutes)) * _delayBetweenMissionMinutes;

            _missionProfile.GenerationTime.Value = new DateTime(now.Year, now.Month, now.Day).AddMinutes(minutes);
            _nextMissionsStartTime = _missionProfile.GenerationTime.Value.AddMinutes(_delayBetweenMissionMinutes);
        }
    }

    public DateTime NextMissionsStartTime()
    {
        return _nextMissionsStartTime;
    }

    IEnumerator TimerCR()
    {
        while(true)
        {
            CheckMissions();
            yield return new WaitForSeconds(1);
        }
    }

    void CheckMissions()
    {
        if (AreMissionsReady() && AutoSingleton<BackendTime>.Instance.GetUtcTime() >= _nextMissionsStartTime)
        {
            // Advancing the slot and regenerating run inside one profile transaction; advancing
            // first makes the next check wait for the new slot's end.
            AutoSingleton<GameStateLocalManager>.Instance.State.Profile.ExecuteTxn(() =>
            {
                UpdateNextMissionsStartTime();
                GenerateNewMissions();
            });
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GameEvents.MissionCompletedEvent += OnMissionCompleted;
        GameEvents.GameStartEvent += OnGameStart;
        GameEvents.EndRunEvent += OnEndRun;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GameEvents.MissionCompletedEvent -= OnMissionCompleted;
        GameEvents.GameStartEvent -= OnGameStart;
        GameEvents.EndRunEvent -= OnEndRun;
    }


    bool AreMissionsReady()
    {
        return AutoSingleton<TutorialManager>.Instance.IsTutorialComplete(TutorialType.crash);
    }

    private void OnMissionCompleted(Mission mission)
    {
        AutoSingleton<MetroWidgetNotificationManager>.Instance.ShowMission(mission.GetDescription(), mission.Icon);
    }


    private void OnGameStart(GameSetup setup)
    {
        if (AreMissionsReady())
        {
            _currentMissions.ForEach(m => m.OnGameStart(setup));
        }
    }

    private void OnEndRun(RoadTripGameStats stats, GameSetup setup)
    {
        if (AreMissionsReady())
        {
            // Only missions whose events are registered receive the run end.
            _currentMissions.ForEach(m => {
                if (m.Registered)
                {
                    m.OnEndRun(stats, setup);
                }
            });
            // The completed list is rebuilt after every run, so it holds every mission completed
            // as of this run's end, including ones completed earlier and not yet collected.
            _latestCompletedMissions.Clear();
            _latestCompletedMissions.AddRange(_currentMissions.FindAll(m => m.Completed));

            UpdateCurrentMission();
        }
    }

    private void UpdateCurrentMission()
    {
        AutoSingleton<GameStateLocalManager>.Instance.State.Profile.ExecuteTxn(() =>
        {
            for (int i = _currentMissions.Count - 1; i >= 0; i--)
            {
                Mission mission = _currentMissions[i];
                UpdateMission(mission);
            }
        });
    }

    public void UpdateMission(Mission mission)
    {
         _missionProfile.OnMissionUpdate(mission);
    }

    private void Load()
    {
        _currentMissions.Clear();
        DictDataNode<MissionDataNode> dictNode = _missionProfile.CurrentMissionData;
        List<MissionDataNode> sortedList = new List<MissionDataNode>(dictNode.Values);
        // Sorting by the stored Index restores the saved order; the dictionary order is not relied
        // on.
        sortedList.Sort((MissionDataNode node1, MissionDataNode node2) => { return node1.Index - node2.Index; });
        foreach (MissionDataNode node in sortedList)
        {
            // Saved entries beyond MissionsCountMax are dropped, keeping the lowest indexes.
            if (_currentMissions.Count >= MissionsCountMax)
            {
                SilentDebug.LogWarning("This profile had more missions than the limit allows it! Count: " + _currentMissions.Count);
                break;
            }


            Mission mission = MissionGenerator.CreateMission(node.Id);

            if(mission != null)
            {
                // When the saved data gives no table, the mission keeps the state CreateMission
                // built.
                Hashtable customData = dictNode[node.Id].Data.hashtableFromJson();
                if(customData != null)
                {
                    mission.SetCustomData(customData);
                }

                AddMission(_currentMissions.Count, mission);
            }
        }
    }

    private void GenerateNewMissions()
    {
        // Old missions stop listening and leave the profile before the list is cleared, so their
        // handlers and saved entries go with them.
        foreach (Mission mission in _currentMissions)
        {
            mission.UnRegisterEvents();
            _missionProfile.RemoveCurrentMission(mission.ID.ToString());
        }
        _currentMissions.Clear();
       
        Mission m = null;

        do
        {
            // The generator sees the missions made so far. The loop ends when it returns null or
            // the list reaches MissionsCountMax, so a refill can hold fewer missions than the
            // maximum.
            m = AutoSingleton<MissionGenerator>.Instance.CreateNewMission(_currentMissions);

            if (m != null)
            {
                _missionProfile.OnNewMission(_currentMissions.Count, m);
            }

            AddMission(_currentMissions.Count, m);
        } while (m != null && !IsCurrentMissionListFull());

        GameEvents.OnMissionRefilled();
    }


    private bool IsCurrentMissionListFull()
    {
        return _currentMissions.Count >= MissionsCountMax;
    }


    private void AddMission(int index, Mission m)
    {
        // A null mission is ignored, which lets the refill loop pass its final null result
        // through.
        if (m == null)
        {
            return;
        }

        m.Setup();

        _currentMissions.Insert(index, m);
       
    }

    void RemoveMission(Mission m)
    {
        m.UnRegisterEvents();
        _currentMissions.Remove(m);
    }

    public IEnumerable<Mission> GetCurrentMissions()
    {
        return _currentMissions;
    }

    public int GetCurrentMissionsCount()
    {
        return _currentMissions.Count;
    }

    public int GetCompletedMissionsCount()
    {
        return _currentMissions.FindAll(m => m.Completed).Count;
    }

    public void Collect(Mission mission)
    {
        if (!mission.Completed)
        {
            SilentDebug.LogWarning("User CAN'T collect reward from an un-completed mission");
            return;
        }

        // The mission leaves the list before the transaction, and the reward is redeemed only if
        // its profile entry was still present, so collecting the same mission twice grants one
        // reward.
        _currentMissions.Remove(mission);
       
        AutoSingleton<GameStateLocalManager>.Instance.State.Profile.ExecuteTxn(() =>
        {
            bool removed = _missionProfile.RemoveCurrentMission(mission.ID.ToString());
            if (removed)
            {
                Reward reward = mission.GetReward();
                if (reward != null)
                {
                    RewardHelper.Redeem(reward, AutoSingleton<GameStateLocalManager>.Instance.State.Profile);
                    GameEvents.OnMissionRewardRedeemed(mission, reward);
                }
                else
                {
                    SilentDebug.LogWarning("MissionsManager can't redeem a NULL reward");
                }
            }
        });
    }
}
