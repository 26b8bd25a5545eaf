/*
 * Counts sold cars that match a MissionCarParam filter, one per sale, and saves the filter under
 * "Param" so a reloaded mission keeps it.
 */
using System.Collections;

public class MissionSellCar : MissionNonInGame
{
    MissionCarParam _param;
    public MissionSellCar(MissionConfig config, float objective, MissionCarParam param, string rewardId) : base(config, objective, rewardId)
    {
        _param = param;
    }

    public override string GetDescription()
    {
        return _param.GetFullDescription("txt_missionSellCar", "txt_missionSellCarPlurial", Objective);
    }

    public override void RegisterEvents()
    {
        GameEvents.CarSoldEvent += OnCarSold;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.CarSoldEvent -= OnCarSold;
        base.UnRegisterEvents();
    }

    private void OnCarSold(LootItemAmount income, CarProfile car)
    {
        // The income is not used; each matching sale adds one to Progress and sends an update, and
        // a non-matching sale does nothing.
        if (_param.IsMatching(car))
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
        // The filter is read back from the same "Param" key that GetCustomData writes.
        _param = MissionCarParam.FromJson(JsonUtil.ExtractHashtable(customData, "Param", null));
        base.SetCustomData(customData);
    }
}
