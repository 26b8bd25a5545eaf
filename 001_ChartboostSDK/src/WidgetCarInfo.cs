/*
 * Shows a car's detail panel: a WidgetCarCard header, a column of stats computed for a level, an
 * add-on attribute list and an optional XP bar. Setup builds the panel once. When the XP widget
 * fires a level-up, OnCarLevelUp stores the level and refreshes the stats, rank label, meter and
 * card icon in turn. It then reports through OnLevelUp whether the max level was reached. While
 * enabled, the panel also rebuilds its stats when a fuse changes the inventory. Created from a
 * BodyConfig alone, it shows just the card and, if requested, an empty meter.
 */
using System;
using UnityEngine;
using P31RestKit;


public class WidgetCarInfo:MetroWidget
{
	/// <summary>
	/// Invoked with true when the new level equals the car's max level.
	/// </summary>
	public Action<bool> OnLevelUp = null;

	private MetroIcon		_carIcon = null;
	private	MetroLabel 		_rankLbl = null;
	private	MetroLayout		_lockOverlay = null;
	private	MetroWidget		_statsLayout = null;
	
	private	WidgetCarCard		_carCard = null;
	private	WidgetCarXP			_widgetXP = null;
	
	protected	CarProfile	_car = null;
	
	/// <summary>
	/// The level used to rebuild stats. Level-ups update it; fuse events do not.
	/// </summary>
	private int	_currentLevel;
	
	public WidgetCarInfo()
	{
	}
	
	/// <summary>
	/// Returns false before Setup has run, or when the card fell back to its placeholder icon.
	/// </summary>
	public bool IsValidCar()
	{
		if (_carCard == null)
		{
			return false;
		}
		
		return _carCard.IsValidCar;
	}
	
	public static WidgetCarInfo Create(BodyConfig config, bool showXpBar = false)
	{
		GameObject go = new GameObject("WidgetCarInfo");
		return go.AddComponent<WidgetCarInfo>().Setup(null, config, showXpBar);
	}

	public static WidgetCarInfo Create(CarProfile car, bool showXpBar = false)
	{
		GameObject go = new GameObject("WidgetCarInfo");
		return go.AddComponent<WidgetCarInfo>().Setup(car, car.GetBodyConfig(), showXpBar);
	}

	private void OnEnable() 
	{
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.AddInventoryChangeListener(OnCarInventoryChanged);
	}

	private void OnDisable()
	{
		if (AutoSingleton<GameStateLocalManager>.IsCreated())
		{
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.RemoveInventoryChangeListener(OnCarInventoryChanged);
		}
	}
	
	public WidgetCarInfo Setup(CarProfile car, BodyConfig config, bool showXpBar)
	{
		_car = car;

		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		layout.SetPadding(0.1f, 0f);
		Add(layout);
		
		MetroLayout headerLayout = MetroLayout.Create(Direction.horizontal);
		headerLayout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
		layout.Add(headerLayout);
		
		if (_car != null)
		{			
			_currentLevel = _car.GetLevel();
			// showName is false, so the card shows no name row and may show its repair overlay.
			_carCard = WidgetCarCard.Create(_car, 1f, false);
		}
		else
		{
			_carCard = WidgetCarCard.Create(config, 1f, false);
		}
		
		_carCard.SetPadding(0.3f);
		headerLayout.Add(_carCard);
	
		// A car that is not playable gets a dark overlay with a lock and its minimum player level.
		if (_car != null && !AutoSingleton<CarManager>.Instance.IsCarPlayable(_car))
		{
			AddLevelLockOverlay(_carCard);
		}
		
		MetroSpacer statsSpacer = MetroSpacer.Create();
		headerLayout.Add(statsSpacer);

		if (_car != null)
		{
			_statsLayout = MetroLayout.Create(Direction.vertical);
			_statsLayout.SetPadding(0.1f, 0.3f);
			statsSpacer.Add(_statsLayout);
			
			AddStatsText(_car.GetLevel());		
		}
		
		if (showXpBar)
		{
			// Without a car, a blank meter with the same 0.35 fixed size keeps the layout height
			// unchanged.
			layout.Add(_car != null? CreateCarXPBar().SetFixedSize(0.35f) : MetroSpacer.Create().AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MeterBackground)).SetFixedSize(0.35f));
		}
		
		return this;
	}
	
	/// <summary>
	/// After the base layout has placed the children, the lock overlay is moved one unit along
	/// negative z.
	/// </summary>
	public override void Layout(Rect zone)
	{
		base.Layout(zone);
			
		if (_lockOverlay != null)
		{
			_lockOverlay.transform.localPosition += Vector3.back;
		}
	}

	private MetroWidget CreateCarXPBar()
	{
		MetroLayout xpLayout = MetroLayout.Create(Direction.horizontal);
		xpLayout.SetPadding(0.05f, 0f);
		xpLayout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MeterBackground));

		MetroLabel rankLbl = MetroLabel.Create(MetroStyle.Level, "txt_widgetXP");
		rankLbl.AlignmentOffset = 0.1f;
		rankLbl.SetMass(0.6f);
		xpLayout.Add(rankLbl);

		_widgetXP = WidgetCarXP.Create(_car);
		_widgetXP.WidgetXPFillSound = WidgetXPFillSound.def;
		_widgetXP.WidgetXPLevelUpSound = WidgetXPLevelUpSound.def;
		_widgetXP.SetMass(3);
		// Level-ups from the meter drive OnCarLevelUp.
		_widgetXP.LevelUpEvent += OnCarLevelUp;
		_widgetXP.AnimSpeed = 2f;
		xpLayout.Add(_widgetXP);
		
		MetroLabel title = MetroLabel.Create(MetroStyle.Level, "txt_popupCarInfoLevel");
		title.AlignmentOffset = 0.1f;
		xpLayout.Add(title);
		
		int level = _car.GetLevel();
		int maxLevel = _car.GetMaxLevel();
		
		// The bar reads the level and then "/max" in a smaller font, for example "7" and "/20".
		_rankLbl = MetroLabel.Create(level.ToString());
		_rankLbl.SetAlignment(MetroAlign.Right);
		_rankLbl.SetFont(MenuSkin.FontBig);
		_rankLbl.SetMass(0.55f);
		_rankLbl.SetOffset(new Vector3(-0.04f, 0.061f, 0f));
		xpLayout.Add(_rankLbl);
		_rankLbl.SetAlignment(MetroAlign.Right);
		
		MetroLabel maxLevelLbl = MetroLabel.Create("/" +  maxLevel);
		maxLevelLbl.SetMass(0.45f);
		maxLevelLbl.SetAlignment(MetroAlign.Left);
		maxLevelLbl.SetFont(MenuSkin.FontSmall);
		xpLayout.Add(maxLevelLbl);
		
		return xpLayout;
	}
	
	/// <summary>
	/// This runs only when an XP bar exists, which requires a car, so _statsLayout is set for
	/// RefreshStats.
	/// </summary>
	private void OnCarLevelUp(int level)
	{
		_currentLevel = level;

		// Stats are rebuilt first with the new level; the label, meter and card follow.
		RefreshStats();

		_rankLbl.SetText(level.ToString());
		_widgetXP.UpdateMeter();
		_carCard.UpdateCarIcon(level);
		
		if (OnLevelUp != null)
		{
			OnLevelUp(_car.GetMaxLevel() == level);
		}
		
	}

	/// <summary>
	/// The stat layout is only built for a real car, so a card made from a BodyConfig only has no
	/// stats to refresh.
	/// </summary>
	private void OnCarInventoryChanged(DictDataNode<CarProfile> Inventory, object context)
	{
		string reason = context as string;
		if (reason != null)
		{			
			switch (reason)
			{
				case "fuseCar":
				{
					if (_statsLayout != null) RefreshStats();
					break;
				}
			}			
		}
	}
	
	/// <summary>
	/// Clears and rebuilds the whole column rather than updating values in place, so _statsLayout
	/// must be non-null.
	/// </summary>
	private void RefreshStats()
	{
		_statsLayout.Clear();
		AddStatsText(_currentLevel);
		_statsLayout.Reflow();
	}
	
	private void AddLevelLockOverlay(MetroWidget w)
	{
		if (_lockOverlay == null)
		{
			_lockOverlay = MetroLayout.Create(Direction.vertical);
			_lockOverlay.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MenuDarkTransparentOverlay));
			w.Add(_lockOverlay);
			
			_lockOverlay.Add(MetroSpacer.Create());
			_lockOverlay.Add(MetroIcon.Create(MenuSpriteID.ICONLOCK, 1f));
			// The localized format string receives the car's minimum player level, and the result
			// is wrapped at 30.
			_lockOverlay.Add(MetroLabel.Create(string.Format("txt_popupCarInfoLevelLock".Localize(), _car.GetMinPlayerLevel()).Wrap(30)));
			_lockOverlay.Add(MetroSpacer.Create());
		}
	}
	
	/// <summary>
	/// Multiplies by 3.6 and rounds, so 25 becomes "90"; the caller appends " km/h".
	/// </summary>
	private string TopSpeed(float value)
	{
		return Mathf.RoundToInt(value * 3.6f).ToString();
	}

	/// <summary>
	/// Multiplies by mass and divides by 7.5 before rounding, so value 3 and mass 10 give "4".
	/// </summary>
	private string MaxPower(float value, float mass)
	{
		return Mathf.RoundToInt(value * mass / 7.5f).ToString();
	}
	
	/// <summary>
	/// Shows up to two decimals and drops trailing zeros, so 1.5 gives "1.5" and 2 gives "2".
	/// </summary>
	private string BoostEff(float value)
	{
		return string.Format("{0:0.##}", value);
	}
	
	/// <summary>
	/// Multiplies by 60 and keeps one decimal, so 0.5 gives "30".
	/// </summary>
	private string SpinRPM(float value)
	{
		return string.Format("{0:0.#}", value * 60f);
	}

	/// <summary>
	/// Halves the value and keeps one decimal, so 7 gives "3.5".
	/// </summary>
	private string GasTime(float value)
	{
		return string.Format("{0:0.#}", value * 0.5f);
	}
	
	private string GetRarityString(int rarity)
	{
		// Ratings 1 to 5 map to keys such as "txt_carRarity3"; any other rating shows "?".
		return (rarity >= 1 && rarity <= 5) ? "txt_carRarity" + rarity : "?";
	}
	
	private void AddStatsText(int level)
	{
		// The rating is rounded before use, so 3.6 shows as 4 with the rarity-4 text.
		int rating = Mathf.RoundToInt(_car.GetRating());
		_statsLayout.Add(CreateStat("txt_carStatRarity", rating + " " + GetRarityString(rating).Localize(), string.Empty, false));
		_statsLayout.Add(CreateStat("txt_carStatType", BodyDatabase.GetBodyCategoryString(_car.GetBodyConfig().Category), string.Empty, false));
		
		_statsLayout.Add(MetroSpacer.Create(0.5f));

		// Each row takes the stat at the requested level. A stat with an add-on bonus uses the
		// bonus style.
		_statsLayout.Add(CreateStat("txt_carStatTopSpeed", TopSpeed(_car.GetMaxSpeed(level)), " km/h", _car.DoesStatHasBonus(Stats.maxSpeed)));
		_statsLayout.Add(CreateStat("txt_carStatPower", MaxPower(_car.GetAcceleration(level), _car.GetBodyConfig().Mass), " HP", _car.DoesStatHasBonus(Stats.acceleration)));
		_statsLayout.Add(CreateStat("txt_carStatBoost", BoostEff(_car.GetBoost(level)), "x", _car.DoesStatHasBonus(Stats.boost)));
		_statsLayout.Add(CreateStat("txt_carStatSpin", SpinRPM(_car.GetSpin(level)), " RPM", _car.DoesStatHasBonus(Stats.spin)));
		_statsLayout.Add(CreateStat("txt_carStatGas", GasTime(_car.GetGas(level)), "s", _car.DoesStatHasBonus(Stats.gas)));
		
		_statsLayout.Add(MetroSpacer.Create());

		_statsLayout.Add(CreateAttributes().SetMass(5f));
	}
	
	private MetroWidget CreateStat(string label, string text, string unit, bool hasBonus)
	{
		MetroGlue glue = MetroGlue.Create(Direction.horizontal);
		glue.SetAlignment(MetroAlign.Left);
		
		MetroLabel statLbl = MetroLabel.Create(MetroStyle.StatsLabel, label);
		glue.Add(statLbl);
		
		MetroLabel valueLbl = MetroLabel.Create(hasBonus ? MetroStyle.StatsBonus : MetroStyle.StatsValue, text + unit);
		valueLbl.AlignmentOffset = 0.1f;
		glue.Add(valueLbl);
		
		return glue;
	}
	
	private MetroWidget CreateAttributes()
	{
		MetroGrid layout = MetroGrid.Create(1, 5);
		
		MetroLabel attribsLbl = MetroLabel.Create(MetroStyle.StatsLabel, "txt_carStatAttribute");
		layout.Add(attribsLbl);
		
		// Each add-on can add up to ten lines, one for each positive relative or absolute bonus.
		// Relative bonuses are shown as percentages, so 0.15 becomes 15.
		foreach(AddOnConfig addOn in _car.GetAddOnConfigs())
		{
			string category = GetAddOnCategoryString(addOn.Category).Localize();

			if (addOn.TopSpeedBonus.Relative > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusRelativeTopSpeed".Localize(), addOn.TopSpeedBonus.Relative * 100f, category)));
			}

			if (addOn.TopSpeedBonus.Increase > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusAbsoluteTopSpeed".Localize(), TopSpeed(addOn.TopSpeedBonus.Increase), category)));
			}
			
			if (addOn.AccelerationBonus.Relative > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusRelativeAcceleration".Localize(), addOn.AccelerationBonus.Relative * 100f, category)));
			}
			
			if (addOn.AccelerationBonus.Increase > 0f)
			{
				// Absolute bonuses go through the same formatters as the stats, so their units
				// match.
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusAbsoluteAcceleration".Localize(), MaxPower(addOn.AccelerationBonus.Increase, _car.GetBodyConfig().Mass), category)));
			}
			
			if (addOn.SpinBonus.Relative > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusRelativeSpin".Localize(), addOn.SpinBonus.Relative * 100f, category)));
			}
			
			if (addOn.SpinBonus.Increase > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusAbsoluteSpin".Localize(), SpinRPM(addOn.SpinBonus.Increase), category)));
			}
			
			if (addOn.BoostEfficiencyBonus.Relative > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusRelativeBoost".Localize(), addOn.BoostEfficiencyBonus.Relative * 100f, category)));
			}
			
			if (addOn.BoostEfficiencyBonus.Increase > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusAbsoluteBoost".Localize(), BoostEff(addOn.BoostEfficiencyBonus.Increase), category)));
			}

			if (addOn.GasBonus.Relative > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusRelativeGas".Localize(), addOn.GasBonus.Relative * 100f, category)));
			}
			
			if (addOn.GasBonus.Increase > 0f)
			{
				layout.Add(MetroLabel.Create(MetroStyle.StatsValue, string.Format("txt_bonusAbsoluteGas".Localize(), GasTime(addOn.GasBonus.Increase), category)));
			}
		}
		
		// The heading label is also a child, so it is subtracted from the count. Two bonus lines
		// give 2 and switch to the plural heading; zero hides the grid.
		int childs = layout.GetChilds().Count - 1;
		if (childs > 1)
		{
			attribsLbl.SetText("txt_carStatAttributes");
		}
		
		layout.SetActive(childs > 0);
		
		return layout;
	}
	
	/// <summary>
	/// Requires the XP bar; without it, _widgetXP is null.
	/// </summary>
	public void UpdateXPMeter()
	{
		_widgetXP.UpdateMeter();
	}
	
	/// <summary>
	/// Categories other than engine, spoiler and wheel return string.Empty.
	/// </summary>
	private string GetAddOnCategoryString(AddOnCategory category)
	{
		string key = string.Empty;
		switch (category)
		{
			case AddOnCategory.engine:
			{		
				key = "txt_menuCarInfoEngine";
				break;
			}
			
			case AddOnCategory.spoiler:
			{		
				key = "txt_menuCarInfoSpoiler";
				break;
			}
			
			case AddOnCategory.wheel:
			{		
				key = "txt_menuCarInfoWheels";
				break;
			}
		}

		return key;
	}
}
