/// <summary>
/// Mission goal kinds, with invalid first at 0, the default of an unset MissionType.
/// </summary>
public enum MissionType
{
    invalid,
    distance,
    distanceSingleRun,
    bucks,
    bucksSingleRun,
    tokens,
    tokensSingleRun,
    slamCount,
    slamSingleRunCount,
    flipCount,
    flipSingleRunCount,
    hitMine,
    sellCar,
    fuseCar,
    repairCar,
    raceWithCar
}
