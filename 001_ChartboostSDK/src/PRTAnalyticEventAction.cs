/// <summary>
/// Analytic event action codes with sessionStart pinned explicitly at 0 and the other thirty
/// numbered on in declaration order, so carFuse is 10 and videoReward is 30; inserting or
/// reordering members changes every later code.
/// </summary>
public enum PRTAnalyticEventAction
{
    sessionStart = 0,
    purchase,
    shopPurchase,
    restore,
    endRun,
    pachinko,
    pachinkoRewardDetails,
    levelUp,
    shopReward,
    inAppReward,
    carFuse,
    carSell,
    carRepair,
    carRepairAll,
    garageSlotPurchase,
    endRunResults,
    endRunResultsDetails,
    carShownInShowroom,
    extraPachinkoBalls,
    gameModeEventRegistration,
    gameModeEventReward,
    tapjoyReward,
    specialOfferReward,
    specialOfferViewed,
    specialOfferPurchased,
    messageViewed,
    messageActionTaken,
    messageActionDismissed,
    messageReward,
    missionReward,
    videoReward
};
