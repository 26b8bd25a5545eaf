/*
 * Two missions track one loot item by id. The single-run version copies the run total reported by
 * the stats event into Progress, while the cumulative version adds each picked-up amount. Both
 * save the id under the "Loot" key and, when the saved id is empty, load the buck loot id instead.
 */
using System.Collections;
using UnityEngine;

public class MissionLootsSingleRun : MissionInGame
{
    private string _lootID;
    public MissionLootsSingleRun(MissionConfig config, string lootID, float objective, string rewardId) : base(config, objective, rewardId)
    {
        _lootID = lootID;
    }

    public override void RegisterEvents()
    {
        GameEvents.GameStatsLootUpdateEvent += OnGameStatsLootUpdate;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.GameStatsLootUpdateEvent -= OnGameStatsLootUpdate;
        base.UnRegisterEvents();
    }

    private void OnGameStatsLootUpdate(string lootId, int totalAmount)
    {
        // totalAmount is the run's running total, so it replaces Progress; for example, a report
        // of 12 sets Progress to 12 whatever it held before.
        if (!Completed && lootId == _lootID)
        {
            Progress = totalAmount;
            OnProgressUpdate();
        }
    }

    public override Hashtable GetCustomData()
    {
        Hashtable customData = base.GetCustomData();
        customData["Loot"] = _lootID;
        return customData;
    }

    public override void SetCustomData(Hashtable customData)
    {
        // A missing key yields the empty-string default, which triggers the fallback below.
        _lootID = JsonUtil.ExtractString(customData, "Loot", string.Empty);
        if (_lootID == string.Empty)
        {
            //Loaded data is invalid, need to try backwards compatibility
            _lootID = LootItemFactory.LOOT_BUCK;
        }
        base.SetCustomData(customData);
    }
}

public class MissionLoots : MissionInGame
{
    private string _lootID;
    public MissionLoots(MissionConfig config, string lootID, float objective, string rewardId) : base(config, objective, rewardId)
    {
        _lootID = lootID;
    }

    public override void RegisterEvents()
    {
        GameEvents.PickupEvent += OnPickup;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.PickupEvent -= OnPickup;
        base.UnRegisterEvents();
    }

    private void OnPickup(Pickup pickup, LootItemAmount loot)
    {
        // Amounts add up across pickups and runs; for example, pickups of 5 and then 3 of the
        // tracked item raise Progress by 8. Other items, and pickups after completion, are
        // ignored.
        if (!Completed && loot.LootItemId == _lootID)
        {
            Progress += loot.Amount;
            OnProgressUpdate();
        }
    }

    public override Hashtable GetCustomData()
    {
        Hashtable customData = base.GetCustomData();
        customData["Loot"] = _lootID;
        return customData;
    }

    public override void SetCustomData(Hashtable customData)
    {
        _lootID = JsonUtil.ExtractString(customData, "Loot", string.Empty);
        if (_lootID == string.Empty)
        {
            //Loaded data is invalid, need to try backwards compatibility
            _lootID = LootItemFactory.LOOT_BUCK;
        }
        base.SetCustomData(customData);
    }
}
