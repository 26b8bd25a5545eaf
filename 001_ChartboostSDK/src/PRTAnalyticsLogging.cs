/*
 * Turns game-wide events into analytics events. While enabled, the singleton subscribes handlers
 * to SystemEvents, GameEvents, AdEvents and backend session starts. Each handler builds zero or
 * more event objects from its arguments and passes them to AnalyticsEventDispatcher.OnEvent, or
 * updates counters on ValnevexAnalyticData. It also registers ValnevexAnalyticsAddData as the
 * external data header, which writes player level, XP, currency balances and friend count into an
 * event's Data table. Session reporting combines OnApplicationPause with the backend session-start
 * listener: a pause of 60 seconds or more sets a flag, and the next backend session start reports
 * a new session. PRTAnalyticsUtil holds the mapping from a Reward to event fields that the reward
 * records use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Logs PRT-specific events coming from generic game events
public class PRTAnalyticsLogging : DontDestroyAutoSingleton<PRTAnalyticsLogging>
{
    /// <summary>
    /// Stays default(DateTime) until the first pause, which lets OnApplicationPause ignore a resume
    /// that has no recorded pause before it.
    /// </summary>
    DateTime _pauseTime;
    /// <summary>
    /// Set by a resume that comes after a long pause, and cleared only in OnBackendSessionStarted,
    /// so a later short pause does not clear it.
    /// </summary>
    bool _isLongInterrupt=false;

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable. A handler added here without a
    /// matching removal keeps its delegate attached after disable, and is attached again on each
    /// re-enable.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        ValnevexAnalyticsManager.RegisterExternalDataHeader(ValnevexAnalyticsAddData);
        SystemEvents.OnPurchaseSuccessfulEvent += OnPurchaseSuccessful;
        GameEvents.IAPPurchaseEvent += OnIAPPurchased;
        GameEvents.GameOverEvent += OnGameOverEvent;
        GameEvents.EndRunRewardsEvent += OnEndRunRewards;
        GameEvents.PachinkoRewardsEvent += OnPachinkoRewards;
        GameEvents.ShopPurchaseEvent += OnShopPurchase;
        GameEvents.GarageSlotPurchaseEvent += OnGarageSlotPurchase;
        GameEvents.CarSoldEvent += OnCarSold;
        GameEvents.CarFusedEvent += OnCarFused;
        GameEvents.CarRepairedEvent += OnCarRepaired;
        GameEvents.CarAllRepairedEvent += OnCarAllRepaired;

        GameEvents.CarShownInShowroomEvent += OnCarShownInShowroomEvent;

        GameEvents.PachinkoExtraBallsEvent += OnPachinkoExtraBalls;

        GameEvents.GameModeEventRegistrationEvent += OnGameModeEventRegistration;
        GameEvents.GameModeEventRewardEvent += OnGameModeEventReward;

        GameEvents.TapjoyRewardEvent += OnTapjoyRewardEvent;

        GameEvents.OfferActivatedEvent += OnSpecialEventActivated;
        GameEvents.SpecialEventPurchasedEvent += OnSpecialEventPurchased;

        GameEvents.MailMessageReadEvent += OnMailMessageRead;
        GameEvents.MailMessageActionEvent += OnMailMessageAction;
        GameEvents.MailMessageRewardRedeemedEvent += OnMailRewardRedeemed;

        GameEvents.MissionRewardRedeemedEvent += OnMissionRewardRedeemed;

        GameEvents.VideoRewardRedeemedEvent += OnVideoRewardRedeemed;

        BackendSessionApiClient.AddSessionStartListener(OnBackendSessionStarted);

        AdEvents.VideoFullyViewedEvent += OnAdWatched;

        // Reports a session start as soon as the singleton is enabled, so the first session does
        // not wait for a long interrupt.
        OnSessionStart();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Registers null in place of ValnevexAnalyticsAddData, undoing the registration made in
        // OnEnable.
        ValnevexAnalyticsManager.RegisterExternalDataHeader(null);
        SystemEvents.OnPurchaseSuccessfulEvent -= OnPurchaseSuccessful;
        GameEvents.IAPPurchaseEvent -= OnIAPPurchased;
        GameEvents.GameOverEvent -= OnGameOverEvent;
        GameEvents.EndRunRewardsEvent -= OnEndRunRewards;
        GameEvents.PachinkoRewardsEvent -= OnPachinkoRewards;
        GameEvents.ShopPurchaseEvent -= OnShopPurchase;
        GameEvents.GarageSlotPurchaseEvent -= OnGarageSlotPurchase;
        GameEvents.CarSoldEvent -= OnCarSold;
        GameEvents.CarFusedEvent -= OnCarFused;
        GameEvents.CarRepairedEvent -= OnCarRepaired;
        GameEvents.CarAllRepairedEvent -= OnCarAllRepaired;

        GameEvents.CarShownInShowroomEvent -= OnCarShownInShowroomEvent;

        GameEvents.PachinkoExtraBallsEvent -= OnPachinkoExtraBalls;

        GameEvents.GameModeEventRegistrationEvent -= OnGameModeEventRegistration;
        GameEvents.GameModeEventRewardEvent -= OnGameModeEventReward;

        GameEvents.TapjoyRewardEvent -= OnTapjoyRewardEvent;

        GameEvents.OfferActivatedEvent -= OnSpecialEventActivated;
        GameEvents.SpecialEventPurchasedEvent -= OnSpecialEventPurchased;

        GameEvents.MailMessageReadEvent -= OnMailMessageRead;
        GameEvents.MailMessageActionEvent -= OnMailMessageAction;
        GameEvents.MailMessageRewardRedeemedEvent -= OnMailRewardRedeemed;

        GameEvents.MissionRewardRedeemedEvent -= OnMissionRewardRedeemed;

        GameEvents.VideoRewardRedeemedEvent -= OnVideoRewardRedeemed;

        BackendSessionApiClient.RemoveSessionStartListener(OnBackendSessionStarted);

        AdEvents.VideoFullyViewedEvent -= OnAdWatched;
    }

    /// <summary>
    /// Fills the event's Hashtable in place; when Data is null nothing is added. The closing
    /// assignment writes back the same reference it read.
    /// </summary>
    static void ValnevexAnalyticsAddData(ValnevexEventData eventData)
    {
        Hashtable data = eventData.Data;

        if (data != null)
        {
            // Each value is read from its singleton when this callback runs, so it shows the
            // player state at that moment rather than at the time of the game event.
            data["playerLevel"] = AutoSingleton<PlayerLevelManager>.Instance.Current.Level;
            data["playerXp"] = AutoSingleton<PlayerLevelManager>.Instance.Current.GetXP();
            data["buck"] = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.GetAmount(LootItemFactory.LOOT_BUCK);
            data["gold"] = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD);
            data["friendCount"] = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Count;
        }

        eventData.Data = data;
    }

    /// <summary>
    /// Unity calls this on pause and on resume. A resume after a 90-second pause sets the
    /// long-interrupt flag, while one after 30 seconds leaves the flag as it was. The pause time is
    /// not cleared on resume, so it always measures from the latest pause.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            _pauseTime = System.DateTime.Now;
        }
        else if (_pauseTime != default(DateTime) && (System.DateTime.Now - _pauseTime).TotalSeconds >= 60)
        {
            _isLongInterrupt = true;
        }
    }
    /// <summary>
    /// Ordinary backend session starts are ignored; only one that follows a long interrupt reports
    /// a session. Clearing the flag first stops a second backend start from reporting again.
    /// </summary>
    private void OnBackendSessionStarted(SessionStart sessionStart)
    {
        if (_isLongInterrupt)
        {
            _isLongInterrupt = false;
            OnSessionStart();
        }
    }
    /// <summary>
    /// Notifies ValnevexAnalyticData before dispatching the session-start event, so its session
    /// state is already updated when the event is built.
    /// </summary>
    public void OnSessionStart()
    {
        AutoSingleton<ValnevexAnalyticData>.Instance.OnSessionStarted();
        AnalyticsEventDispatcher.OnEvent(new SessionActivitySessionStart());
    }

    /// <summary>
    /// Sandbox purchases are dropped entirely. Restores are still sent as events but are not added
    /// to money spent, because no new payment took place.
    /// </summary>
    public void OnIAPPurchased(GameIAP iap, string receipt, bool sandbox, bool restore)
    {
        if(!sandbox)
        { 
            if (!restore)
            {
                AutoSingleton<ValnevexAnalyticData>.Instance.OnMoneySpend(iap.CashValue);
            }
            
            AnalyticsEventDispatcher.OnEvent(new InAppPurchase(iap, restore));
        }
    }

    /// <summary>
    /// Sends one income event per reward granted by the IAP; a null list sends nothing.
    /// </summary>
    public void OnPurchaseSuccessful(GameIAP iap, List<Reward> rewards)
    {
        if (rewards != null)
        {
            foreach (Reward reward in rewards)
            {
               AnalyticsEventDispatcher.OnEvent(new InGameIncomeInAppReward(iap, reward));
            }
        }        
    }

    /// <summary>
    /// Both end-of-run events are built from the same stats, the summary first and the details
    /// second.
    /// </summary>
    public void OnGameOverEvent(RoadTripGameStats stats, GameSetup gameSetup)
    {
        AnalyticsEventDispatcher.OnEvent(new GamePlayEndRunResults(stats, gameSetup));
        AnalyticsEventDispatcher.OnEvent(new GamePlayEndRunResultsDetails(stats, gameSetup));
    }

    /// <summary>
    /// Flattens the per-level reward lists and ignores the dictionary keys; two level-ups with
    /// three rewards each give six level-up events.
    /// </summary>
    public void OnEndRunRewards(RoadTripGameStats stats, GameSetup gameSetup, Dictionary<int, List<Reward>> levelUpRewards)
    {
        if (levelUpRewards != null)
        {
            foreach(List<Reward> rewards in levelUpRewards.Values)
            {
                foreach(Reward reward in rewards)
                {
                    AnalyticsEventDispatcher.OnEvent(new InGameIncomeLevelUp(reward));
                }
            }
        }
    }

    /// <summary>
    /// Reads gameSetup.GameModeEvent, so the setup must carry a game mode event. The details event
    /// comes after the per-reward events and carries the reward count, and a null list sends
    /// neither.
    /// </summary>
    public void OnPachinkoRewards(RoadTripGameStats stats, GameSetup gameSetup, List<Reward> rewards)
    {
        if (rewards != null)
        {
            foreach(Reward reward in rewards)
            {
                AnalyticsEventDispatcher.OnEvent(new InGameIncomePachinko(gameSetup.GameModeEvent.ModeID, reward, stats.Distance));
            }
            AnalyticsEventDispatcher.OnEvent(new GamePlayPachinkoDetails(gameSetup.GameModeEvent.ModeID, stats, rewards.Count));
        }
    }

    public void OnCarShownInShowroomEvent(CarProfile car, int nbCarInShowroom)
    {
        AnalyticsEventDispatcher.OnEvent(new GamePlayCarShownInShowroom(car, nbCarInShowroom));
    }

    public void OnPachinkoExtraBalls(LootItemAmount price, int count, int extra)
    {
        AnalyticsEventDispatcher.OnEvent(new GameExpensePachinkoExtraBalls(price, count, extra));
    }

    /// <summary>
    /// Expense events are sent before income events: first one per price entry, then one per
    /// reward. A null reward list still sends the expense events.
    /// </summary>
    public void OnShopPurchase(ProductConfig prod, List<Reward> rewards)
    {
        foreach (LootItemAmount  price in prod.Price) { 
            AnalyticsEventDispatcher.OnEvent(new InGameExpenseShopPurchase(price, prod.ShopID, prod.ProductID));
        }

        if(rewards != null)
        {
            foreach (Reward reward in rewards)
            {
                AnalyticsEventDispatcher.OnEvent(new InGameIncomeShopReward(prod.ProductID, reward));
            }
        }
    }

    public void OnGarageSlotPurchase(LootItemAmount price)
    {
        AnalyticsEventDispatcher.OnEvent(new InGameExpenseGarageSlot(price));
    }

    public void OnCarSold(LootItemAmount income, CarProfile car)
    {
        AnalyticsEventDispatcher.OnEvent(new InGameIncomeCarSell(income, car));
    }

    public void OnCarFused(LootItemAmount price, CarProfile car, List<CarProfile> fusedCars, int levelBefore, float ratingBefore)
    {
        AnalyticsEventDispatcher.OnEvent(new InGameExpenseCarFuse(price, car, levelBefore, ratingBefore));
    }
    
    public void OnCarRepaired(LootItemAmount price, CarProfile car)
    {
        AnalyticsEventDispatcher.OnEvent(new InGameExpenseCarRepair(price, car));
    }

    public void OnCarAllRepaired(LootItemAmount price, int carReparedCount)
    {
        AnalyticsEventDispatcher.OnEvent(new InGameExpenseCarAllRepair(price, carReparedCount));
    }

    /// <summary>
    /// Only increments the watched-ad counter in ValnevexAnalyticData; no event is dispatched.
    /// </summary>
    public void OnAdWatched(PlacementId placementId)
    {
        AutoSingleton<ValnevexAnalyticData>.Instance.IncrementAddWatched();
    }

    public void OnGameModeEventRegistration(LootItemAmount price, GameModeEvent gme)
    {
        AnalyticsEventDispatcher.OnEvent(new GameModeEventRegistration(price, gme));
    }

    public void OnGameModeEventReward(Reward reward, GameModeEvent gme)
    {
        AnalyticsEventDispatcher.OnEvent(new GameModeEventReward(reward, gme));
    }

    public void OnTapjoyRewardEvent(Reward reward)
    {
        AnalyticsEventDispatcher.OnEvent(new InGameIncomeTapjoyReward(reward));
    }

    /// <summary>
    /// An offer activation is recorded as a view event.
    /// </summary>
    public void OnSpecialEventActivated(SpecialOffer offer)
    {
        AnalyticsEventDispatcher.OnEvent(new SpecialOfferViewed(offer));
    }

    /// <summary>
    /// The purchase event is sent before any reward events, and the reward events are skipped when
    /// the list is null.
    /// </summary>
    public void OnSpecialEventPurchased(SpecialOffer offer, GameIAP iap, List<Reward> rewards)
    {
        AnalyticsEventDispatcher.OnEvent(new SpecialOfferPurchased(offer, iap));

        if (rewards != null)
        {
            foreach (Reward reward in rewards)
            {
                AnalyticsEventDispatcher.OnEvent(new InGameIncomeSpecialOfferReward(offer, reward));
            }
        }
    }

    public void OnMailMessageAction(string uid, string context, MailMessageAction status)
    {
        // A null context becomes an empty string, so the message record always gets a non-null id.
        string contextStr = string.Empty;
        if (context != null)
        {
            contextStr = context;
        }

        // Statuses other than taken or dismissed are not logged.
        if(status == MailMessageAction.taken)
        {
            AnalyticsEventDispatcher.OnEvent(new MessageActionTaken(contextStr));
        }
        else if(status == MailMessageAction.dismissed)
        {
            AnalyticsEventDispatcher.OnEvent(new MessageActionDismissed(contextStr));
        }
    }

    public void OnMailMessageRead(string uid, string context)
    {
        string contextStr = string.Empty;
        if (context != null)
        {
            contextStr = context;
        }

        AnalyticsEventDispatcher.OnEvent(new MessageViewed(contextStr));
    }

    /// <summary>
    /// Null entries in the list are skipped one at a time, so the other rewards are still logged.
    /// </summary>
    public void OnMailRewardRedeemed(string uid, string context, List<Reward> rewards)
    {
        string contextStr = string.Empty;
        if (context != null)
        {
            contextStr = context;
        }

        if (rewards != null)
        {
            foreach (Reward reward in rewards)
            {
                if (reward != null)
                {
                    AnalyticsEventDispatcher.OnEvent(new InGameIncomeMessage(contextStr, reward));
                }
            }
        }
    }

    public void OnMissionRewardRedeemed(Mission mission, Reward reward)
    {
        // Both arguments are required; if either is null, nothing is logged.
        if (mission != null && reward != null)
        {
            AnalyticsEventDispatcher.OnEvent(new InGameIncomeMission(mission, reward));
        }
    }

    public void OnVideoRewardRedeemed(string context, List<Reward> rewards)
    {
        // The parameter itself is replaced, so every reward event from this call shares the same
        // non-null context.
        if (context == null)
        {
            context = string.Empty;
        }

        if (rewards != null)
        {
            foreach (Reward reward in rewards)
            {
                if (reward != null)
                {
                    AnalyticsEventDispatcher.OnEvent(new InGameIncomeVideoReward(context, reward));
                }
            }
        }
    }
}

/// <summary>
/// Maps a Reward onto the id, body and amount fields shared by reward events. Each getter tests for
/// a car, then loot, then variable loot, so a reward holding more than one kind is described by the
/// first match.
/// </summary>
public static class PRTAnalyticsUtil
{
    public static ValnevexEventData CreateRewardEvent(ValnevexAnalyticsManager.EventCategory category, 
                                                PRTAnalyticEventAction action, 
                                                Reward reward, 
                                                string paramString3=null,
                                                int paramInt2= int.MaxValue, 
                                                int paramInt3=int.MaxValue)
    {
        // The three getters run their checks separately, so id, body and amount always come from
        // the same branch order.
        string id = GetId(reward);
        string car = GetBodyId(reward);
        int amount = GetAmount(reward);

        return ValnevexAnalyticsManager.ToData(category, action.ToString(), id, car, paramString3, amount, paramInt2, paramInt3);
    }

    /// <summary>
    /// For variable loot, the id is the loot id followed by the parameter after
    /// StringUtil.UppercaseFirst. An empty parameter gives an empty id, not the bare loot id.
    /// </summary>
    public static string GetId(Reward reward)
    {
        if (reward.ContainsCar())
        {
            return "car";
        }
        else if (reward.ContainsLoot())
        {
            return reward.Loot.LootItemId;
        }
        else if (reward.ContainsVariableLoot())
        {
            string param = reward.VariableLoot.Param.ToString();
            if (!string.IsNullOrEmpty(param))
            {
                return reward.VariableLoot.LootItemId + StringUtil.UppercaseFirst(param);
            }
            return string.Empty;
        }

        // The caller still builds and dispatches the event, using this empty id.
        Debug.LogWarning("Dont know type of reward. Failed to log event");
        return string.Empty;
    }

    /// <summary>
    /// Only car rewards have a body id; every other kind leaves that slot null.
    /// </summary>
    public static string GetBodyId(Reward reward)
    {
        if (reward.ContainsCar())
        {
            return reward.Car.GetBodyConfig().BodyID;
        }
        return null;
    }

    /// <summary>
    /// A car counts as one and variable loot amounts are rounded, so 2.6 becomes 3. An unknown kind
    /// returns 0 after logging a warning.
    /// </summary>
    public static int GetAmount(Reward reward)
    {
        if (reward.ContainsCar())
        {
            return 1;
        }
        else if (reward.ContainsLoot())
        {
            return reward.Loot.Amount;
        }
        else if (reward.ContainsVariableLoot())
        {
            return Mathf.RoundToInt(reward.VariableLoot.Amount);
        }

        Debug.LogWarning("Dont know type of reward. Failed to log event");
        return 0;
    }
}
