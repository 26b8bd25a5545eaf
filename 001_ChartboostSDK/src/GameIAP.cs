/*
 * Builds an in-app purchase entry from a parsed JSON hashtable and, once ProductId is assigned,
 * resolves its rewards through the product database and reward factory.
 */
using System.Collections;
using System.Collections.Generic;

public class GameIAP
{
    public string ProductId { get; set; }
    public string IAPID { get; private set; }
    public IAPType IAPType { get; private set; }
    public string DefaultPrice { get; private set; }
    public int Bonus { get; private set; }
    public bool IsConsumable { get; private set; }
    public float CashValue { get; private set; }

    /// <summary>
    /// Returns null for null input; missing keys fall back to the given defaults, and IAPType falls
    /// back to IAPType.invalid.
    /// </summary>
    public static GameIAP FromJsonData( Hashtable jsonData )
    {
        if ( jsonData == null )
        {
            return null;
        }

        // ProductId is not read from the JSON, so it stays unset until a caller assigns it.
        var gameIAP = new GameIAP();

        gameIAP.IAPID         = JsonUtil.ExtractString( jsonData, "IAPID", string.Empty );
        gameIAP.IAPType       = EnumUtil.Parse<IAPType>( JsonUtil.ExtractString( jsonData, "IAPType", string.Empty ), IAPType.invalid );
        gameIAP.DefaultPrice  = JsonUtil.ExtractString( jsonData, "DefaultPrice", string.Empty );
        gameIAP.Bonus         = JsonUtil.ExtractInt( jsonData, "Bonus" );
        gameIAP.IsConsumable  = JsonUtil.ExtractBool( jsonData, "IsConsumable" );
        gameIAP.CashValue     = JsonUtil.ExtractFloat( jsonData, "CashValue" );

        return gameIAP;
    }

    public List<Reward> GetRewards()
    {
        // This depends on ProductId having been set after FromJsonData; the product's RewardID
        // picks the rewards.
        var product = Databases.ProductDB.GetConfig( ProductId );

        return RewardFactory.Create( product.RewardID, false );
    }
}
