using System.Collections;

/// <summary>
/// One row of the Rewards table. Rows sharing a RewardID make one reward: all of them (Strategy fix)
/// or one picked by Weight (random). Recipe by RecipeType: rewardId - another RewardID; loot -
/// {"LootItemId", "Amount"}; variableLoot - {"LootItemId", "Param", "Amount"}; randomCar -
/// {"Rarity", "AddOns": {category: rarity}}; car - {"BodyID", "AddOns": [addOnId]}.
/// </summary>
public class RewardConfig
{
	public string RewardID = string.Empty;
	public RewardStrategy Strategy;
	public int Weight = 1;
	public ContainerType ContainerType = ContainerType.none;
	public RewardRecipeType RecipeType;
	public string Recipe = string.Empty;

	public static RewardConfig FromJsonData(Hashtable data)
	{
		object recipe = data["Recipe"];
		return new RewardConfig()
		{
			RewardID = data.ExtractString("RewardID", string.Empty),
			Strategy = EnumUtil.Parse(data.ExtractString("Strategy"), RewardStrategy.fix),
			Weight = data.ExtractInt("Weight", 1),
			ContainerType = EnumUtil.Parse(data.ExtractString("ContainerType"), ContainerType.none),
			RecipeType = EnumUtil.Parse(data.ExtractString("RecipeType"), RewardRecipeType.rewardId),
			Recipe = recipe as string ?? (recipe != null ? recipe.toJson() : string.Empty)
		};
	}
}
