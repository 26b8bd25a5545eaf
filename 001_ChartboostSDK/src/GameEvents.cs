/*
 * Static event hub that lets game systems announce button and page changes, pickups, runs starting
 * and ending, mission completion, purchases, car sales and fusions, and mail actions, without
 * holding references to their listeners. Listeners add handlers to the public static events, and a
 * raiser calls the matching On method, which invokes the event only when at least one handler is
 * attached. Because the events are static, a handler stays attached until it is removed. Objects
 * with a shorter life, such as MissionDistance, therefore pair each += with a -=. The class keeps
 * no state besides the event delegates and enforces no call order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class GameEvents
{
    /// <summary>
    /// Every kind of EntityMessage travels on this one channel, so each handler has to test the
    /// concrete type. MissionDistance, for example, acts only on EMCarDistance and ignores the
    /// rest.
    /// </summary>
    public static event Action<EntityMessage> EntityMessageEvent;
    public static event Action<MetroButton> ButtonPressedEvent;
    public static event Action<MetroButton> ButtonReleasedEvent;
    /// <summary>
    /// Push and pop are separate events that pass the MetroMenuPage as given, so anything tracking
    /// a page stack has to subscribe to both.
    /// </summary>
    public static event Action<MetroMenuPage> PagePushedEvent;
    public static event Action<MetroMenuPage> PagePoppedEvent;
    /// <summary>
    /// The bool is passed through unchanged from the start parameter of OnWidgetXPFill.
    /// </summary>
    public static event Action<WidgetXP, bool> WidgetXPFillEvent;
    public static event Action<WidgetXP> WidgetXPLevelUpEvent;
    public static event Action<BodyConfig> BodyThumbnailCreatedEvent;
    /// <summary>
    /// The two bools arrive in the order hit, then fake, as OnCrate passes them. Both are bool, so
    /// a swapped pair at a raise site or in a handler would still compile.
    /// </summary>
    public static event Action<ContainerType, bool, bool> CrateEvent;
    public static event Action PlayEvent;
    public static event Action NewRecordEvent;
    public static event Action EndRunBuckEvent;
    public static event Action<bool> EndRunDistanceEvent;
    public static event Action ReplaceMissionEvent;
    public static event Action MissionRefilledEvent;
    public static event Action SellCarOnFullGarageEvent;
    /// <summary>
    /// Delivers the collected Pickup together with the LootItemAmount the raiser passes for it, in
    /// a single call.
    /// </summary>
    public static event Action<Pickup, LootItemAmount> PickupEvent;
    public static event Action<Breakable> BreakableHitEvent;
    /// <summary>
    /// Handlers receive the very list object the raiser passed. A handler that changes the list
    /// changes it for the raiser and for every handler that runs after it.
    /// </summary>
    public static event Action<List<StuntEvent>> StuntsLandedEvent;

    //Game    
    public static event Action<GameSetup> GameStartEvent;
    /// <summary>
    /// GameOverEvent and EndRunEvent share a signature but are separate events, so subscribing to
    /// one does not deliver the other.
    /// </summary>
    public static event Action<RoadTripGameStats, GameSetup> GameOverEvent;
    public static event Action<RoadTripGameStats, GameSetup> EndRunEvent;
    
    /// <summary>
    /// The string is a loot id, and the int is whatever the raiser passes as totalAmount to
    /// OnGameStatsLootUpdate.
    /// </summary>
    public static event Action<string, int> GameStatsLootUpdateEvent;
    public static event Action<int> GameStatsSlamUpdateEvent;
    public static event Action<int> GameStatsMineExplosionUpdateEvent;

    public static event Action<int> XPGainedEvent;
    //Mission
    public static event Action<Mission> MissionCompletedEvent;
    public static event Action<Mission, Reward> MissionRewardRedeemedEvent;

    //Metrics
    public static event Action<RoadTripGameStats, GameSetup, Dictionary<int, List<Reward>>> EndRunRewardsEvent;
    public static event Action<RoadTripGameStats, GameSetup, List<Reward>> PachinkoRewardsEvent;
    public static event Action<ProductConfig, List<Reward>> ShopPurchaseEvent;
    public static event Action<LootItemAmount> GarageSlotPurchaseEvent;
    /// <summary>
    /// Declared with Action5 so it can carry five values: the price, the resulting car, the cars
    /// consumed, and the level and rating from before the fusion, as OnCarFused names them.
    /// </summary>
    public static event Action5<LootItemAmount, CarProfile, List<CarProfile>, int, float> CarFusedEvent;
    public static event Action<LootItemAmount, CarProfile> CarSoldEvent;
    public static event Action<LootItemAmount, CarProfile> CarRepairedEvent;
    public static event Action<LootItemAmount, int> CarAllRepairedEvent;
    public static event Action PachinkoDisplayedEvent;
    public static event Action<CarProfile, int> CarShownInShowroomEvent;
    /// <summary>
    /// The two ints arrive as count, then extra, which is the order OnPachinkoExtraBalls uses.
    /// </summary>
    public static event Action<LootItemAmount, int, int> PachinkoExtraBallsEvent;
    public static event Action<LootItemAmount, GameModeEvent> GameModeEventRegistrationEvent;
    public static event Action<Reward, GameModeEvent> GameModeEventRewardEvent;
    public static event Action<Reward> TapjoyRewardEvent;
    public static event Action<SpecialOffer, GameIAP, List<Reward>> SpecialEventPurchasedEvent;
    public static event Action<string, List<Reward>> VideoRewardRedeemedEvent;
    /// <summary>
    /// The order is receipt, then the sandbox flag, then the restore flag. Both flags are bool, so
    /// raisers and handlers must keep this exact order.
    /// </summary>
    public static event Action<GameIAP, string, bool, bool> IAPPurchaseEvent;
    public static event Action<LootItemAmount> ExpenseEvent;
    public static event Action<SpecialOffer> OfferEndedEvent;
    public static event Action<SpecialOffer> OfferActivatedEvent;

    //Car
    public static event Action GameRecordStartEvent;
    /// <summary>
    /// Paired with GameRecordStartEvent. The end event carries the car controller and an int that
    /// the raiser passes as distance.
    /// </summary>
    public static event Action<CarController, int> GameRecordEndEvent;

    public static event Action<string, string> MailMessageReadEvent;
    public static event Action<string, string, List<Reward>> MailMessageRewardRedeemedEvent;
    public static event Action<string, string, MailMessageAction> MailMessageActionEvent;
    /// <summary>
    /// Raised by OnEventRewardClaimed, whose name differs from the event's.
    /// </summary>
    public static event Action RewardClaimedEvent;

    /// <summary>
    /// Each On method follows this shape. With no handler attached the event field is null and the
    /// call does nothing. Handlers run synchronously on the caller's thread in the order they were
    /// added, and an exception from one stops the rest and reaches the raiser. A handler that
    /// removes itself during the call, as a completing mission does, does not cut short the
    /// invocation already in progress.
    /// </summary>
    public static void OnEntityMessage(EntityMessage message)
    {
        if(EntityMessageEvent != null) {
            EntityMessageEvent(message);
        }
    }

    public static void OnGameRecordStart()
    {
        if(GameRecordStartEvent != null) {
            GameRecordStartEvent();
        }
    }
    public static void OnGameRecordEnd(CarController car, int distance)
    {
        if(GameRecordEndEvent != null) {
            GameRecordEndEvent(car, distance);
        }
    } 

    public static void OnButtonPressed(MetroButton button)
    {
        if(ButtonPressedEvent != null) {
            ButtonPressedEvent(button);
        }
    }

    public static void OnButtonReleased(MetroButton button)
    {
        if(ButtonReleasedEvent != null) {
            ButtonReleasedEvent(button);
        }
    }

    public static void OnPagePushed(MetroMenuPage page)
    {
        if(PagePushedEvent != null) {
            PagePushedEvent(page);
	    }
    }

    public static void OnPagePopped(MetroMenuPage page)
    {
        if(PagePoppedEvent != null) {
            PagePoppedEvent(page);
	    }
    }

    public static void OnWidgetXPFill(WidgetXP w, bool start)
    {
        if(WidgetXPFillEvent != null) {
            WidgetXPFillEvent(w, start);
        }
    }

    public static void OnWidgetXPLevelUp(WidgetXP w)
    {
        if(WidgetXPLevelUpEvent != null) {
            WidgetXPLevelUpEvent(w);
        }
    }

    public static void OnBodyThumbnailCreated(BodyConfig bc)
    {
        if(BodyThumbnailCreatedEvent != null) {
            BodyThumbnailCreatedEvent(bc);
        }
    }

    public static void OnCrate(ContainerType ct, bool hit, bool fake) {
        if(CrateEvent != null) {
            CrateEvent(ct, hit, fake);
        }
    }

    public static void OnPlay()
    {
        if(PlayEvent != null) {
            PlayEvent();
        }
    }

    public static void OnNewRecord()
    {
        if(NewRecordEvent != null) {
            NewRecordEvent();
        }
    }

    public static void OnEndRunBuck()
    {
        if(EndRunBuckEvent != null)
            EndRunBuckEvent();
    }

    public static void OnEndRunDistance(bool start)
    {
        if(EndRunDistanceEvent != null) {
            EndRunDistanceEvent(start);
        }
    }

    public static void OnReplaceMission()
    {
        if(ReplaceMissionEvent != null) {
            ReplaceMissionEvent();
        }
    }

    public static void OnMissionRefilled()
    {
        if(MissionRefilledEvent != null) {
            MissionRefilledEvent();
        }
    }

    public static void OnSellCarOnFullGarage()
    {
        if (SellCarOnFullGarageEvent != null)
        {
            SellCarOnFullGarageEvent();
        }
    }

    public static void OnPickup(Pickup pickup, LootItemAmount loot) {
        if(PickupEvent != null) {
            PickupEvent(pickup, loot);
        }
    }

    public static void OnBreakableHit(Breakable b)
    {
        if(BreakableHitEvent != null) {
            BreakableHitEvent(b);
        } 
    }

    public static void OnStuntsLanded(List<StuntEvent> stunts)
    {
        if(StuntsLandedEvent != null) {
            StuntsLandedEvent(stunts);
        }
    }

    //Game
    public static void OnGameStart(GameSetup setup)
    {
        if(GameStartEvent != null)
        {
            GameStartEvent(setup);
        }
    }

    /// <summary>
    /// Raises only GameOverEvent. A raiser that also needs EndRunEvent listeners must call OnEndRun
    /// as well.
    /// </summary>
    public static void OnGameOver(RoadTripGameStats stats, GameSetup gameSetup)
    {
        if(GameOverEvent != null)
        {
            GameOverEvent(stats, gameSetup);
        }
    }

    /// <summary>
    /// Handlers get the same stats and setup objects the caller passes, not copies.
    /// </summary>
    public static void OnEndRun(RoadTripGameStats stats, GameSetup gameSetup)
    {
        if(EndRunEvent != null)
        {
            EndRunEvent(stats, gameSetup);
        }
    }

    public static void OnGameStatsLootUpdate(string lootId, int totalAmount)
    {
        if(GameStatsLootUpdateEvent != null)
        {
            GameStatsLootUpdateEvent(lootId, totalAmount);
        }
    }

    public static void OnGameStatsSlamUpdate(int totalSlamCount)
    {
        if(GameStatsSlamUpdateEvent != null)
        {
            GameStatsSlamUpdateEvent(totalSlamCount);
        }
    }

    public static void OnGameStatsMineExplosionUpdate(int explosionCount)
    {
        if(GameStatsMineExplosionUpdateEvent != null)
        {
            GameStatsMineExplosionUpdateEvent(explosionCount);
        }
    }

    public static void OnMailMessageAction(string id, string context, MailMessageAction status)
    {
        if(MailMessageActionEvent != null)
        {
            MailMessageActionEvent(id, context, status);
        }
    }

    public static void OnXPGained(int xpGained)
    {
        if(XPGainedEvent != null)
        {
            XPGainedEvent(xpGained);
        }
    }

    //Mission
    public static void OnMissionCompleted(Mission mission)
    {
        if(MissionCompletedEvent != null)
        {
            MissionCompletedEvent(mission);
        }
    }

    /// <summary>
    /// Handlers get whatever reward the raiser supplies; nothing here checks it against
    /// mission.GetReward().
    /// </summary>
    public static void OnMissionRewardRedeemed(Mission mission, Reward reward)
    {
        if(MissionRewardRedeemedEvent != null)
        {
            MissionRewardRedeemedEvent(mission, reward);
        }
    }

    public static void OnIAPPurchase(GameIAP iap, string receipt, bool sandbox, bool restore)
    {
        if(IAPPurchaseEvent != null)
        {
            IAPPurchaseEvent(iap, receipt, sandbox, restore);
        }
    }

    public static void OnExpense(LootItemAmount price)
    {
        if(ExpenseEvent != null)
        {
            ExpenseEvent(price);
        }
    }

    public static void OnOfferEnded(SpecialOffer offer)
    {
        if(OfferEndedEvent != null) {
            OfferEndedEvent(offer);
        }
    }

    public static void OnOfferActivated(SpecialOffer offer)
    {
        if(OfferActivatedEvent != null) {
            OfferActivatedEvent(offer);
        }
    }

    //Metrics
    public static void OnEndRunRewards(RoadTripGameStats stats, GameSetup gameSetup, Dictionary<int, List<Reward>> levelUpRewards)
    {
        if(EndRunRewardsEvent != null) {
            EndRunRewardsEvent(stats, gameSetup, levelUpRewards);
        }
    }

    public static void OnPachinkoRewards(RoadTripGameStats stats, GameSetup gameSetup, List<Reward> reward)
    {
        if (PachinkoRewardsEvent != null) {
            PachinkoRewardsEvent(stats, gameSetup, reward);
        }
    }

    public static void OnShopPurchase(ProductConfig prod, List<Reward> rewards)
    {
        if(ShopPurchaseEvent != null) {
            ShopPurchaseEvent(prod, rewards);
        }
    }

    public static void OnGarageSlotPurchase(LootItemAmount price)
    {
        if(GarageSlotPurchaseEvent != null) {
            GarageSlotPurchaseEvent(price);
        }
    }

    public static void OnCarSold(LootItemAmount income, CarProfile car) {
        if(CarSoldEvent != null) {
            CarSoldEvent(income, car);
        }
    }

    public static void OnCarRepaired(LootItemAmount price, CarProfile car) {
        if(CarRepairedEvent != null) {
            CarRepairedEvent(price, car);
        }
    }

    public static void OnCarAllRepaired(LootItemAmount price, int carRepairedCount) {
        if (CarAllRepairedEvent != null) {
            CarAllRepairedEvent(price, carRepairedCount);
        }
    }

    /// <summary>
    /// The GameEvents. prefix refers to the same static event as the unqualified name used
    /// elsewhere.
    /// </summary>
    public static void OnCarFused(LootItemAmount price, CarProfile car, List<CarProfile> fusedCars, int levelBefore, float ratingBefore)
    {
        if(GameEvents.CarFusedEvent != null) {
            GameEvents.CarFusedEvent(price, car, fusedCars, levelBefore, ratingBefore);
        }
    }

    public static void OnPachinkoDisplayed()
    {
        if(PachinkoDisplayedEvent != null) {
            PachinkoDisplayedEvent();
        }
    }

    public static void OnCarShownInShowroom(CarProfile car, int nbCarsInShowroom)
    {
        if(CarShownInShowroomEvent != null) {
            CarShownInShowroomEvent(car, nbCarsInShowroom);
        }
    }

    public static void OnPachinkoExtraBalls(LootItemAmount price, int count, int extra) {
        if (PachinkoExtraBallsEvent != null)
        {
            PachinkoExtraBallsEvent(price, count, extra);
        }
    }

    public static void OnGameModeEventRegistration(LootItemAmount price, GameModeEvent gme) {
        if (GameModeEventRegistrationEvent != null)
            GameModeEventRegistrationEvent(price, gme);
    }

    public static void OnGameModeEventReward(Reward reward, GameModeEvent gme) {
        if (GameModeEventRewardEvent != null)
            GameModeEventRewardEvent(reward, gme);
    }

    public static void OnTapjoyReward(Reward reward)
    {
        if(TapjoyRewardEvent != null) {
            TapjoyRewardEvent(reward);
        }
    }

    public static void OnSpecialEventPurchased(SpecialOffer offer, GameIAP iap, List<Reward> rewards)
    {
        if(SpecialEventPurchasedEvent != null) {
            SpecialEventPurchasedEvent(offer, iap, rewards);
        }
    }

    public static void OnMailMessageRead(string messageId, string context)
    {
        if(MailMessageReadEvent != null) {
            MailMessageReadEvent(messageId, context);
        }
    }

    public static void OnMailMessageRewardRedeemed(string uid, string context, List<Reward> rewards)
    {
        if(MailMessageRewardRedeemedEvent != null) {
            MailMessageRewardRedeemedEvent(uid, context, rewards);
        }
    }

    public static void OnEventRewardClaimed()
    {
        if(RewardClaimedEvent != null) {
            RewardClaimedEvent();
        }
    }

    /// <summary>
    /// The context string is chosen by the raiser, and handlers receive the reward list reference
    /// unchanged.
    /// </summary>
    public static void OnVideoRewardRedeemed(string context, List<Reward> rewards)
    {
        if(VideoRewardRedeemedEvent != null) {
            VideoRewardRedeemedEvent(context, rewards);
        }
    }
}
