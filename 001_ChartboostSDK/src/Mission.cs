/*
 * Abstract base for a mission. It holds an objective, a capped progress value, a completion flag,
 * and one reward resolved from a reward id. Subclasses attach to GameEvents in RegisterEvents,
 * update Progress, and call OnProgressUpdate, which completes the mission once Progress reaches
 * Objective. GetCustomData and SetCustomData save and restore that state.
 */
using UnityEngine;
using System.Collections;

public abstract class Mission
{
    private float _progress;
    private readonly MissionConfig _config;
    private Reward _reward;
    private string _rewardId;

    /// <summary>
    /// _rewardId is still null at this point, so SetReward looks up any non-null id it is given.
    /// </summary>
    public Mission(MissionConfig config, float objective, string rewardId)
    {
        _config = config;
        Objective = objective;
        Progress = 0;
        Completed = false;
        SetReward(rewardId);
        Registered = false;
    }

    public string Type {
        get {
            return _config.Type;
        }
    }

    public MissionType ID {
        get {
            return _config.ID;
        }
    }

    public float Objective { get; private set; }

    public string Icon {
        get {
            return _config.Icon;
        }
    }

    /// <summary>
    /// Reads are capped at Objective: a stored 130 with an Objective of 100 reads as 100, so
    /// IsObjectiveReached and saved data never see more than the objective.
    /// </summary>
    public float Progress {
        get {
            return Mathf.Min(_progress, this.Objective);
        }
        
        protected set {
            _progress = value;
        }
    }

    public float Progress01 {
        get {
            return Mathf.Clamp01(this.Progress / this.Objective);
        }
    }

    public bool Completed { get; private set; }

    public string Title {
        get {
            return _config.Title;
        }
    }

    public bool Registered { get; private set; }

    public virtual void RegisterEvents()
    {
        Registered = true;
    }

    public virtual void UnRegisterEvents()
    {
        Registered = false;
    }

    public virtual void OnGameStart(GameSetup setup)
    { }

    public virtual void OnEndRun(RoadTripGameStats stats, GameSetup setup)
    { }

    public virtual void Setup()
    {}

    #region Description

    public virtual string GetDescription()
    {
        // Fills {0} with Objective and {1} with "s" when Objective is above 1, then localizes the
        // formatted text a second time.
        string description = string.Format(_config.Description.Localize(), Objective, (Objective > 1 ? "s" : string.Empty));
        return description.Localize();
    }

    #endregion

    #region Save/Load
    public virtual Hashtable GetCustomData()
    {
        Hashtable data = new Hashtable();
        data.Add("Objective", Objective);
        data.Add("Progress", Progress);
        data.Add("RewardId", _rewardId);
        return data;
    }

    /// <summary>
    /// Restores state without raising events. Objective is clamped to the config range first, and
    /// Completed is then recomputed directly rather than through OnCompleted.
    /// </summary>
    public virtual void SetCustomData(Hashtable customData)
    {
        Objective = MissionGenerator.ClampObjective(this.ID, JsonUtil.ExtractFloat(customData, "Objective"));
        Progress = JsonUtil.ExtractFloat(customData, "Progress");
        SetReward(JsonUtil.ExtractString(customData, "RewardId", "mission2Completed"));
        Completed = IsObjectiveReached();
    }

    /// <summary>
    /// Skips the lookup when the id is unchanged. If the factory returns null or an empty list, the
    /// previous _reward is kept.
    /// </summary>
    private void SetReward(string rewardId)
    {
        if (_rewardId != rewardId) {
            _rewardId = rewardId;
            var rewards = RewardFactory.Create(_rewardId);
            if (rewards != null && rewards.Count > 0) {
                _reward = rewards[0];
            }
        }
    }

    #endregion

    protected virtual void OnProgressUpdate()
    {
        if (IsObjectiveReached()) {
            OnCompleted();
        }
    }

    private bool IsObjectiveReached()
    {
        return Progress >= Objective;
    }

    public Reward GetReward()
    {
        return _reward;
    }

    /// <summary>
    /// The guard turns repeat calls into no-ops, and handlers are detached before
    /// MissionCompletedEvent fires.
    /// </summary>
    public void OnCompleted()
    {
        if (!Completed) {
            this.UnRegisterEvents();
            Completed = true;
            GameEvents.OnMissionCompleted(this);
        }
    }

    public override string ToString()
    {
        return GetDescription();
    }
}
