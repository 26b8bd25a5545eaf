/// <summary>
/// Thirty achievement identifiers, valued 0 to 29 in declaration order from tripleBackFlip to
/// ghostCatchUp1k; inserting a member shifts the value of every later one.
/// </summary>
public enum AchievementType
{
    tripleBackFlip,
    frontFlip,
    closeCall,
    tumbler,
    backWheelie,
    fullGarage,
    lengendary,
    redEngine,
    poultry,
    trumpCard,
    showroom,
    dragComplete,
    garageComplete,
    muscleComplete,
    noveltyComplete,
    prestigeComplete,
    racingComplete,
    streetComplete,
    truckComplete,
    megaBoost,
    brownPaint,
    fiveStarDeal,
    tenSoldCars,
    hundredSoldCars,
    tenFusedCars,
    hundredFusedCars,
    topSpeed,
    mineChain,
    noHandsDrive2k,
    ghostCatchUp1k
}
