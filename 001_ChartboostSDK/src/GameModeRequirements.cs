/*
 * Entry requirements of a game mode: enabled and listed flags, a body category and body ID, join
 * and play prices and a preferred car comparer. FromJson starts from the constructor defaults and
 * then lets the inherited ApplyJsonData fill the node from the hashtable.
 */
using System.Collections;

using DataNode;

public class GameModeRequirements : CustomDataNode<GameModeRequirements>
{
    private readonly BoolDataNode _enabled;
    private readonly BoolDataNode _listed;
    private readonly EnumDataNode<BodyCategory> _bodyCategory;
    private readonly StringDataNode _bodyId;
    private readonly ListDataNode<LootItemAmount> _joinPrice;
    private readonly ListDataNode<LootItemAmount> _playPrice;
    private readonly EnumDataNode<CarProfileComparerType> _preferedComparerType;

    public GameModeRequirements() : base(true)
    {
        // The defaults are enabled and listed, BodyCategory.invalid, an empty BodyId, empty price
        // lists and CarProfileComparerType.Unknow. This is what GameModeConfig.Invalid carries,
        // since it uses a plain new instance.
        _enabled = this.AddChild<BoolDataNode>("Enabled", new BoolDataNode(true, false));
        _listed = this.AddChild<BoolDataNode>("Listed", new BoolDataNode(true, false));
        _bodyCategory = this.AddChild<EnumDataNode<BodyCategory>>("BodyCategory", new EnumDataNode<BodyCategory>(global::BodyCategory.invalid, false));
        _bodyId = this.AddChild<StringDataNode>("BodyId", new StringDataNode(string.Empty, false));
        _joinPrice = this.AddChild<ListDataNode<LootItemAmount>>("JoinPrice", new ListDataNode<LootItemAmount>(false));
        _playPrice = this.AddChild<ListDataNode<LootItemAmount>>("PlayPrice", new ListDataNode<LootItemAmount>(false));
        _preferedComparerType = this.AddChild<EnumDataNode<CarProfileComparerType>>("PreferedComparerType", new EnumDataNode<CarProfileComparerType>(CarProfileComparerType.Unknow, false));
    }

    public bool Enabled { get { return _enabled.Value; } }
    public bool Listed { get { return _listed.Value; } }
    public BodyCategory BodyCategory { get { return _bodyCategory.Value; } }
    public string BodyId { get { return _bodyId.Value; } }
    /// <summary>
    /// The price lists are exposed as the live nodes, so editing them changes this object.
    /// </summary>
    public ListDataNode<LootItemAmount> JoinPrice { get { return _joinPrice; } }
    public ListDataNode<LootItemAmount> PlayPrice { get { return _playPrice; } }
    public CarProfileComparerType PreferedComparerType { get { return _preferedComparerType.Value; } }

    #region Static methods

    public static GameModeRequirements FromJson(Hashtable ht)
    {
        GameModeRequirements gmr = new GameModeRequirements();

        // Skipping a null table leaves every default in place.
        if (ht != null)
        {
            gmr.ApplyJsonData(ht);
        }
        
        return gmr;
    }

    #endregion
}
