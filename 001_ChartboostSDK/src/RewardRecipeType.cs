/// <summary>
/// Five reward recipe kinds, rewardId at 0 through car at 4.
/// </summary>
public enum RewardRecipeType
{
    rewardId,
    loot,
    variableLoot,
    randomCar,
    car,
}
