/*
 * A car record built from named child data nodes (UID, body and add-on ids, colours, XP, repair
 * cost, broken time, level-lock and new flags) and serialized as a JSON string. Each stat comes
 * from the body config's two-value range, interpolated by level fraction, with add-on relative and
 * flat bonuses applied on top. Rating, stars, sell value and max speed are kept in plain fields
 * where zero means "not yet computed". OnCarFuse refreshes all of them, while AddXP refreshes only
 * max speed. Equality and hashing use the UID alone, and CompareTo orders by body rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarProfile : CustomDataNode<CarProfile>, IComparable
{
    private readonly StringDataNode 							_uid;
    private readonly NullableDataNode<BasicTimeVariableValue>	_repairCost;
    private readonly StringDataNode 							_repairCostLootItemId;
    private readonly ColorDataNode 								_primaryColor;
    private readonly ColorDataNode 								_secondaryColor;
    private readonly IntDataNode 								_xp;
    private readonly StringDataNode 							_bodyConfigId;
    private readonly ListDataNode<StringDataNode> 				_addOnConfigsId;
    private readonly BoolDataNode 								_useLevelLock;
    private readonly LongDataNode 								_brokenTime;
    private readonly BoolDataNode								_isNew;

    /// <summary>
    /// These caches are not registered with AddChild. Because zero marks "not computed", a value
    /// that is genuinely zero is recomputed on every read.
    /// </summary>
    private int 												_cachedStars;
    private int 												_cachedSellValue;
    private float 												_cachedMaxSpeed;
    private float												_cacheRating;

	public ListDataNode<StringDataNode> AddOnConfigsId
	{
		get
		{
			return _addOnConfigsId;
		}
	}

    /// <summary>
    /// Warning logging is on by default.
    /// </summary>
    public CarProfile() : this(true)
    {
    }

    public CarProfile(bool logWarnings) : base(logWarnings)
    {
		_addOnConfigsId		= AddChild<ListDataNode<StringDataNode>>("AddOnConfigsId", new ListDataNode<StringDataNode>(logWarnings));
		_repairCost 		= AddChild<NullableDataNode<BasicTimeVariableValue>>("RepairCost", new NullableDataNode<BasicTimeVariableValue>());
		// The repair-cost loot id and broken time are always created with logging off, whatever
		// logWarnings says.
		_repairCostLootItemId 	= AddChild<StringDataNode>("RepairCostLootItemId", new StringDataNode(string.Empty, false));
		_brokenTime					= AddChild<LongDataNode>("BrokenTime", new LongDataNode(0, false));
		_primaryColor				= AddChild<ColorDataNode>("PrimaryColor", new ColorDataNode(Color.white, logWarnings));
		_secondaryColor				= AddChild<ColorDataNode>("SecondaryColor", new ColorDataNode(Color.white, logWarnings));
		_uid						= AddChild<StringDataNode>("UID", new StringDataNode(string.Empty, logWarnings));
		_xp							= AddChild<IntDataNode>("XP", new IntDataNode(0, logWarnings));
		_bodyConfigId				= AddChild<StringDataNode>("BodyConfigID", new StringDataNode(string.Empty, logWarnings));
		// New profiles start level-locked and flagged as new.
		_useLevelLock				= AddChild<BoolDataNode>("UseLevelLock", new BoolDataNode(true, logWarnings));
		_isNew						= AddChild<BoolDataNode>("IsNew", new BoolDataNode(true, logWarnings));

		this.SetSerializeAsJsonString(true);
    }

    /// <summary>
    /// Only the body and add-on ids are stored, with add-on ids kept in list order; configs are
    /// looked up again on each read.
    /// </summary>
    public CarProfile(string uid, BodyConfig bc, List<AddOnConfig> aocs, Color32 primaryColor, Color32 secondaryColor, bool useLevelLock)
        : this()
    {
        _uid.Value							= uid;
        _bodyConfigId.Value 				= bc.BodyID;
        foreach (AddOnConfig aoc in aocs)
        {
            _addOnConfigsId.Add(new StringDataNode(aoc.AddOnID));
        }

        _primaryColor.Value					= primaryColor;
        _secondaryColor.Value				= secondaryColor;
        _useLevelLock.Value					= useLevelLock;
    }

    /// <summary>
    /// Same as Copy, but the repair cost is cleared on the copy.
    /// </summary>
    public CarProfile CopyForRemoteState()
    {
        CarProfile copy					= this.Copy();
        copy._repairCost.Value			= null;
        return copy;
    }

    /// <summary>
    /// Two profiles with the same UID are equal even if their other data differs. GetHashCode
    /// hashes the same UID to stay consistent, and value lookups such as
    /// CarManager.ShowroomContainsCar rely on this.
    /// </summary>
    public override bool Equals(object obj)
    {
        CarProfile other = obj as CarProfile;
        if (other != null)
        {
            return _uid.Value.Equals(other._uid.Value);
        }

        return false;
    }

    public override int GetHashCode()
    {
        return _uid.Value.GetHashCode();
    }

    /// <summary>
    /// A non-CarProfile argument logs a warning and returns 1, which sorts this profile after it.
    /// </summary>
    public int CompareTo(object o)
    {
        CarProfile other							= o as CarProfile;
        if (other != null)
        {
            BodyConfig thisBodyConfig			= GetBodyConfig();
            return thisBodyConfig.Rank.CompareTo(other.GetBodyConfig().Rank);
        }

        SilentDebug.LogWarning("Can't compare CarProfile with " + ((o == null) ? "null" : o.GetType().ToString()));
        return 1;
    }

    /// <summary>
    /// The broken time is stored before SetRepairData runs, so that call sees the new value;
    /// breaking a car also clears its new flag.
    /// </summary>
    public void SetBrokenTime(long brokenTime)
    {
        _brokenTime.Value					= brokenTime;
        SetRepairData();
        SetIsNew(false);
    }

    /// <summary>
    /// While the current time is before the repair time, the cost and its loot id are stored;
    /// otherwise both are cleared.
    /// </summary>
    private void SetRepairData()
    {
        if (DateTimeExtensions
            .currentTimeMillis() < AutoSingleton<RepairHelper>.Instance.GetRepairTime(this))
        {
            _repairCost.Value				= AutoSingleton<RepairHelper>.Instance.GetRepairCost(this);
            _repairCostLootItemId.Value		= AutoSingleton<RepairHelper>.Instance.LOOT_ITEM_COST;
        }
        else
        {
            _repairCost.Value				= null;
            _repairCostLootItemId.Value		= string.Empty;
        }
    }

    public long GetBrokenTime()
    {
        return _brokenTime.Value;
    }

    public BodyConfig GetBodyConfig()
    {
        return Databases.BodyDB.GetConfigById(_bodyConfigId.Value);
    }

    /// <summary>
    /// Add-ons whose config has the invalid category are left out, so they give no bonuses, level
    /// requirement or rating.
    /// </summary>
    public List<AddOnConfig> GetAddOnConfigs()
    {
        List<AddOnConfig> addOnConfigs = new List<AddOnConfig>();
        foreach (StringDataNode addOnIdNode in _addOnConfigsId)
        {
            AddOnConfig addOnConfig		= Databases.AddOnDB.GetConfigById(addOnIdNode.Value);
            if (addOnConfig.Category != AddOnCategory.invalid)
            {
                addOnConfigs.Add(addOnConfig);
            }
        }

        return addOnConfigs;
    }

    public string GetUID()
    {
        return _uid.Value;
    }

    public string GetDisplayName()
    {
        return GetBodyConfig().DisplayName;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public bool UseLevelLock()
    {
        return _useLevelLock.Value;
    }

    /// <summary>
    /// Takes the highest requirement: body 5 with add-ons at 3 and 8 gives 8.
    /// </summary>
    public int GetMinPlayerLevel()
    {
        int level						= GetBodyConfig().MinPlayerLevel;
        List<AddOnConfig> addOnConfigs	= GetAddOnConfigs();
        foreach (AddOnConfig aoc in addOnConfigs)
        {
            level						= Math.Max(level, aoc.MinPlayerLevel);
        }

        return level;
    }

    // Callback for on car fuse, to let the carprofile refresh all the "cached" variable after the fuse.
    public void OnCarFuse()
    {
        RefreshRating();
        RefreshSellValue();
        RefreshMaxSpeed();
    }

    /// <summary>
    /// Rarity is 1-based into the lookup arrays. Example: with body list [1, 2.5, 4] and rarity 2
    /// the body gives 2.5; an add-on of rarity 1 from [1] adds 1, for a total of 3.5. A rarity of 0
    /// or one past the list's end adds 0.
    /// </summary>
    private void RefreshRating() {
        KeyValueDatabase kvd			= Databases.KeyValueDB;

        var listBodyRating				= MiniJsonExtensions
            .arrayListFromJson(kvd.Get<string>(KeyValues.BODIES_RARITY_TO_RATING, "[]"));
        BodyConfig bc					= GetBodyConfig();
        float rating					= (listBodyRating.Count >= bc.Rarity && bc.Rarity > 0) ? Convert
                .ToSingle(listBodyRating[bc.Rarity - 1]) : 0f;

        var listAddonRating				= MiniJsonExtensions
            .arrayListFromJson(kvd.Get<string>(KeyValues.ADDONS_RARITY_TO_RATING, "[]"));
        List<AddOnConfig> aocs		= GetAddOnConfigs();
        aocs.ForEach(delegate (AddOnConfig aoc)
        {
            rating						+= (listAddonRating.Count >= aoc.Rarity && aoc.Rarity > 0) ? Convert
                .ToSingle(listAddonRating[aoc.Rarity - 1]) : 0f;
        });

        _cacheRating					= rating;

        // avoid empty rating
        if (_cacheRating == 0f)
        {
            SilentDebug
                .LogWarning("Invalid rating evaluation. Either caused by a body or addon configuration change or the conversion arrays in key values have been modified.");
            // Forcing 0.1 keeps GetRating from recomputing on every call, since zero means "not
            // computed".
            _cacheRating				= 0.1f;
        }

        RefreshStars();
    }

    public float GetRank()
    {
        return GetBodyConfig().Rank;
    }

    public float GetRating()
    {
        if (_cacheRating == 0f)
        {
            RefreshRating();
        }

        return _cacheRating;
    }

    private void RefreshStars()
    {
        KeyValueDatabase kvd			= Databases.KeyValueDB;

        // Example: rating 3.5 floors to 3, and 0.1 floors to 0, which is clamped up to the minimum
        // (default 1); the default range is 1 to 7.
        _cachedStars					= Mathf.Clamp(
            Mathf.FloorToInt(GetRating()),
            kvd.Get(KeyValues.STARS_MIN, 1),
            kvd.Get(KeyValues.STARS_MAX, 7)
        );
    }

    public int GetStars()
    {
        if (_cachedStars == 0)
        {
            RefreshStars();
        }

        return _cachedStars;
    }

    private void RefreshSellValue()
    {
        _cachedSellValue				= SellHelper.GetSellPrice(this).Amount;
    }

    public int GetSellValue()
    {
        if (_cachedSellValue == 0)
        {
            RefreshSellValue();
        }

        return _cachedSellValue;
    }

    public int GetXP()
    {
        return _xp.Value;
    }

    public void SetXP(int xp)
    {
        _xp.Value						= xp;
    }

    public Color32 GetPrimaryColor()
    {
        return _primaryColor.Value;
    }

    public Color32 GetSecondaryColor()
    {
        return _secondaryColor.Value;
    }

    public void SetColors(Color32 primary, Color32 secondary)
    {
        _primaryColor.Value				= primary;
        _secondaryColor.Value			= secondary;
    }

    public string GetRepairCostLootItemId()
    {
        return _repairCostLootItemId.Value;
    }

    public BasicTimeVariableValue GetRepairCost()
    {
        return _repairCost.Value;
    }

    /// <summary>
    /// True only when the level derived from XP equals the body's max level exactly.
    /// </summary>
    public bool IsMaxLevel()
    {
        return this.GetMaxLevel() == this.GetLevel();
    }

    public int GetLevel()
    {
        return Databases.CarLevelDB.GetLevel(_xp.Value);
    }

    public int GetMaxLevel()
    {
        return GetBodyConfig().MaxLevel;
    }

    private float Level01()
    {
        return Level01(GetLevel());
    }

    private float Level01(int level)
    {
        // InverseLerp clamps the result to 0..1; level 5 of max 10 gives 0.5.
        return Mathf.InverseLerp(0f, GetMaxLevel(), level);
    }

    /// <summary>
    /// stat[0] is the value at level 0 and stat[1] the value at max level.
    /// </summary>
    private float LerpStat(float[] stat, float value01)
    {
        return Mathf.Lerp(stat[0], stat[1], value01);
    }

    public bool DoesStatHasBonus(Stats stat)
    {
        return GetRelativeBonus(stat) > 0 || GetIncreaseBonus(stat) > 0;
    }

    public float GetRelativeBonus(Stats stat)
    {
        float bonus						= 0f;
        foreach (AddOnConfig aoc in GetAddOnConfigs())
        {
            switch (stat)
            {
                case Stats.maxSpeed:
                    bonus				+= aoc.TopSpeedBonus.Relative;
                    break;
                case Stats.acceleration:
                    bonus				+= aoc.AccelerationBonus.Relative;
                    break;
                case Stats.spin:
                    bonus				+= aoc.SpinBonus.Relative;
                    break;
                case Stats.boost:
                    bonus				+= aoc.BoostEfficiencyBonus.Relative;
                    break;
                case Stats.gas:
                    bonus				+= aoc.GasBonus.Relative;
                    break;
            }
        }

        return bonus;
    }

    public float GetIncreaseBonus(Stats stat)
    {
        float bonus						= 0f;
        foreach (AddOnConfig aoc in GetAddOnConfigs())
        {
            switch (stat)
            {
                case Stats.maxSpeed:
                    bonus				+= aoc.TopSpeedBonus.Increase;
                    break;
                case Stats.acceleration:
                    bonus				+= aoc.AccelerationBonus.Increase;
                    break;
                case Stats.spin:
                    bonus				+= aoc.SpinBonus.Increase;
                    break;
                case Stats.boost:
                    bonus				+= aoc.BoostEfficiencyBonus.Increase;
                    break;
                case Stats.gas:
                    bonus				+= aoc.GasBonus.Increase;
                    break;
            }
        }

        return bonus;
    }

    /// <summary>
    /// Example: value 100 with relative 0.1 and increase 5 gives 100 * 1.1 + 5 = 115.
    /// </summary>
    private float AddBonus(Stats stat, float value)
    {
        return (value * (1.0f + GetRelativeBonus(stat)) + GetIncreaseBonus(stat));
    }

    public float GetMaxSpeed()
    {
        if (_cachedMaxSpeed == 0f)
        {
            RefreshMaxSpeed();
        }

        return _cachedMaxSpeed;
    }

    /// <summary>
    /// This overload is not cached; the parameterless one caches the result for the current level.
    /// </summary>
    public float GetMaxSpeed(int level)
    {
        return AddBonus(Stats.maxSpeed, LerpStat(GetBodyConfig().TopSpeed, Level01(level)));
    }

    private void RefreshMaxSpeed()
    {
        _cachedMaxSpeed					= GetMaxSpeed(GetLevel());
    }

    public float GetAcceleration()
    {
        return GetAcceleration(GetLevel());
    }

    public float GetAcceleration(int level)
    {
        return AddBonus(Stats.acceleration, LerpStat(GetBodyConfig().Acceleration, Level01(level)));
    }

    public float GetSpin()
    {
        return GetSpin(GetLevel());
    }

    public float GetSpin(int level)
    {
        return AddBonus(Stats.spin, LerpStat(GetBodyConfig().Spin, Level01(level)));
    }

    public float GetBoost()
    {
        return GetBoost(GetLevel());
    }

    public float GetBoost(int level)
    {
        return AddBonus(Stats.boost, LerpStat(GetBodyConfig().BoostEfficiency, Level01(level)));
    }

    public float GetGas()
    {
        return GetGas(GetLevel());
    }

    public float GetGas(int level)
    {
        return AddBonus(Stats.gas, LerpStat(GetBodyConfig().Gas, Level01(level)));
    }

    public float GetLevelProgress()
    {
        return Databases.CarLevelDB.GetLevelProgress(_xp.Value);
    }

    public int GetNextLevelCap(int level)
    {
        return Databases.CarLevelDB.GetRequiredXP(level + 1);
    }

    /// <summary>
    /// XP past the max level is reset to exactly the XP required for it. Only max speed is
    /// refreshed here; rating, stars and sell value keep their cached values.
    /// </summary>
    public void AddXP(int xp)
    {
        _xp.Value						+= xp;
        int level						= GetLevel();
        if (level >= GetMaxLevel())
        {
            _xp.Value					= Databases.CarLevelDB.GetRequiredXP(GetMaxLevel());
            level						= GetMaxLevel();
        }
        RefreshMaxSpeed();
    }

    public bool HasAddOnInCategory(AddOnCategory category)
    {
        List<AddOnConfig> aocs		= GetAddOnConfigs();
        foreach (AddOnConfig aoc in aocs)
        {
            if (aoc.Category == category)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Both the getter and the setter guard against a missing node: reads give false and writes are
    /// skipped.
    /// </summary>
    public bool IsNew()
    {
        return _isNew != null ? _isNew.Value : false;
    }

    public void SetIsNew(bool isNew)
    {

        if (_isNew != null)
        {
            _isNew.Value					= isNew;
        }
    }
}
