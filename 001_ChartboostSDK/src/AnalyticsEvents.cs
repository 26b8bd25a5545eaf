/*
 * Defines the analytics event records that PRTAnalyticsLogging builds in its game event handlers
 * and passes to AnalyticsEventDispatcher.OnEvent. Each class builds one ValnevexEventData in its
 * constructor and hands that stored object back from ToValnevexEventData. Most records come
 * straight from ValnevexAnalyticsManager.ToData, which takes a category, an action name from
 * PRTAnalyticEventAction.ToString(), three string slots, an amount and two more integers. The
 * reward records go through PRTAnalyticsUtil.CreateRewardEvent instead, which works out the first
 * string, the second string and the amount from a Reward. All values are read when the object is
 * constructed, so later changes to cars, singletons or offers do not alter a record already built.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One record per price entry: OnShopPurchase builds one of these for each LootItemAmount in the
/// product's Price list, so a product priced in two currencies produces two events.
/// </summary>
public class InGameExpenseShopPurchase : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public InGameExpenseShopPurchase(LootItemAmount price, string shopType, string productId)
    {
        // Builds the record once, at purchase time; ToValnevexEventData always hands back this
        // same instance. int.MaxValue fills the two integer slots this event has no value for, as
        // it does in every class below.
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameExpense, PRTAnalyticEventAction.shopPurchase.ToString(), price.LootItemId,
            shopType, productId, price.Amount, int.MaxValue, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameExpenseGarageSlot : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public InGameExpenseGarageSlot(LootItemAmount price)
    {
        // Capacity is read from CarManager when this constructor runs, so whether it includes the
        // slot just bought depends on when the caller raises the event. It fills both the product
        // string and the first integer slot; a capacity of 12 gives "garageSlot12" and 12.
        int slots = AutoSingleton<CarManager>.Instance.GetCarInventoryCapacity();
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameExpense, PRTAnalyticEventAction.garageSlotPurchase.ToString(), price.LootItemId,
    "garageSlot", "garageSlot" + slots, price.Amount, slots, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameExpenseCarFuse : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    /// <summary>
    /// Level and rating come from the arguments, not from car, unlike the sell and repair records.
    /// The rating is scaled by ten and rounded so one decimal survives in an integer slot: 3.47
    /// becomes 34.7 and is sent as 35.
    /// </summary>
    public InGameExpenseCarFuse(LootItemAmount price, CarProfile car, int levelBefore, float ratingBefore)
    {
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameExpense, PRTAnalyticEventAction.carFuse.ToString(), price.LootItemId, car.GetBodyConfig().BodyID,
            null, price.Amount, levelBefore, Mathf.RoundToInt(ratingBefore * 10));
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameIncomeCarSell : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    /// <summary>
    /// Level and rating are read from car itself, so they describe the car as it stands when this
    /// constructor runs. The rating uses the same times-ten rounding as the fuse record.
    /// </summary>
    public InGameIncomeCarSell(LootItemAmount income, CarProfile car)
    {
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.carSell.ToString(), income.LootItemId, car.GetBodyConfig().BodyID,
            null, income.Amount, car.GetLevel(), Mathf.RoundToInt(car.GetRating() * 10));
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameExpenseCarRepair : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    /// <summary>
    /// Same layout as the sell record, but in the expense category with the repair price as the
    /// amount.
    /// </summary>
    public InGameExpenseCarRepair(LootItemAmount price, CarProfile car)
    {
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameExpense, PRTAnalyticEventAction.carRepair.ToString(), price.LootItemId, car.GetBodyConfig().BodyID,
            null, price.Amount, car.GetLevel(), Mathf.RoundToInt(car.GetRating() * 10));
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameExpenseCarAllRepair : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    /// <summary>
    /// No single car applies, so the body slot is null and the number of repaired cars takes the
    /// first integer slot.
    /// </summary>
    public InGameExpenseCarAllRepair(LootItemAmount price, int carCount)
    {
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameExpense, PRTAnalyticEventAction.carRepairAll.ToString(), price.LootItemId, null,
            null, price.Amount, carCount, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InAppPurchase : AnalyticEvents, IValnevexEvent, IFacebookEvent
{
    private ValnevexEventData _rdData;
    private FacebookEventData _fbData;

    public InAppPurchase(GameIAP product, bool restore)
    {
        // The price is converted to whole cents to fit the integer amount slot; a CashValue of
        // 4.99 becomes 499.
        int cents = Mathf.RoundToInt(product.CashValue * 100);
        // A restore keeps the same layout and only changes the action name.
        PRTAnalyticEventAction action = restore ? PRTAnalyticEventAction.restore : PRTAnalyticEventAction.purchase;
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inAppPurchase, action.ToString(), product.IAPType.ToString(), product.IAPID, null, cents, int.MaxValue, int.MaxValue);

        // Unlike the cents in the record above, the Facebook record keeps the price in its float
        // units. It always reports the currency code "USD", and the IAP id goes in as the content
        // type.
        _fbData = new FacebookEventData();
        _fbData.Name = "fb_mobile_purchase";
        _fbData.FloatValue = product.CashValue;
        _fbData.Parameters = new Dictionary<string, object>() { { "fb_currency", "USD" }, { "fb_content_type", product.IAPID } };
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }

    public FacebookEventData ToFacebookEventData()
    {
        return _fbData;
    }
}

public class GameModeEventRegistration : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    public GameModeEventRegistration(LootItemAmount price, GameModeEvent gme)
    {
        // The mode id and event id fill the second and third string slots, so both are reported
        // next to the currency spent.
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameExpense, PRTAnalyticEventAction.gameModeEventRegistration.ToString(), price.LootItemId, gme.ModeID, gme.EventID, price.Amount, int.MaxValue, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class GameModeEventReward : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public GameModeEventReward(Reward reward, GameModeEvent gme)
    {
        // The mode id goes into the third string slot; CreateRewardEvent fills the first two from
        // the reward itself.
        _rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.gameModeEventReward, reward, gme.ModeID);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameIncomeTapjoyReward : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public InGameIncomeTapjoyReward(Reward reward)
    {
        // No context is passed, so the third string slot keeps CreateRewardEvent's null default.
        _rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.tapjoyReward, reward);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameIncomeSpecialOfferReward : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public InGameIncomeSpecialOfferReward(SpecialOffer offer, Reward reward)
    {
        // The offer id fills the third string slot, which links each granted reward to its offer.
        _rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.specialOfferReward, reward, offer.Config.SpecialOfferId);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class SpecialOfferPurchased : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    public SpecialOfferPurchased(SpecialOffer offer, GameIAP iap)
    {
        // Same cents conversion as InAppPurchase, but the offer id fills the first string slot and
        // the category is specialOffer.
        int cents = Mathf.RoundToInt(iap.CashValue * 100);
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.specialOffer, PRTAnalyticEventAction.specialOfferPurchased.ToString(),
            offer.Config.SpecialOfferId, null, null, cents, int.MaxValue, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class SpecialOfferViewed : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    public SpecialOfferViewed(SpecialOffer offer)
    {
        // A view carries no amount, so int.MaxValue fills all three integer slots.
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.specialOffer, PRTAnalyticEventAction.specialOfferViewed.ToString(),
            offer.Config.SpecialOfferId, null, null, int.MaxValue, int.MaxValue, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class MessageViewed : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    public MessageViewed(string contextId)
    {
        // The three message records share this layout and differ only in the action name. The
        // handlers in PRTAnalyticsLogging replace a null context with an empty string before
        // building them.
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.messaging, PRTAnalyticEventAction.messageViewed.ToString(), contextId, null, null,
            int.MaxValue, int.MaxValue, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class MessageActionTaken : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    public MessageActionTaken(string contextId)
    {
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.messaging, PRTAnalyticEventAction.messageActionTaken.ToString(), contextId,
            null, null, int.MaxValue, int.MaxValue, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class MessageActionDismissed : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;

    public MessageActionDismissed(string contextId)
    {
        _rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.messaging, PRTAnalyticEventAction.messageActionDismissed.ToString(), contextId,
                null, null, int.MaxValue, int.MaxValue, int.MaxValue);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameIncomeMessage : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public InGameIncomeMessage(string context, Reward reward)
    {
        // The mail context fills the third string slot beside the reward's own id and body.
        _rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.messageReward, reward, context);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameIncomeMission : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public InGameIncomeMission(Mission mission, Reward reward)
    {
        // The mission id goes into the third string slot and the rounded objective into the first
        // optional integer; an objective of 2500.4 is sent as 2500.
        _rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.missionReward, reward,
            mission.ID.ToString(), Mathf.RoundToInt(mission.Objective));
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}

public class InGameIncomeVideoReward : AnalyticEvents, IValnevexEvent
{
    private ValnevexEventData _rdData;
    public InGameIncomeVideoReward(string context, Reward reward)
    {
        // The video context fills the third string slot, in the same shape as the message reward
        // record.
        _rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.videoReward, reward, context);
    }

    public ValnevexEventData ToValnevexEventData()
    {
        return _rdData;
    }
}
