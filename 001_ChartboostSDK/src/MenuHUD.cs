/*
 * Builds the in-race heads-up display and keeps it current by polling getter delegates on every
 * menu update. Setup stores the getters, builds the widget tree, and reads a starting value into
 * each cached field. OnMenuUpdate then calls every getter again and changes a widget only when the
 * new value differs from its cache. Distance, best, bucks and tokens are redrawn only when they
 * grow, while time left and boost state redraw on any change. The pause page can be opened by the
 * pause button, Escape, an application pause or OnKeyPressed, but it is pushed only while this
 * page is on top of the menu stack.
 */
using UnityEngine;
using System.Collections;
using System;

public class MenuHUD : MetroMenuPage
{
	/// <summary>
	/// Getters supplied by Setup and called each update. The gas and boost fill getters are not
	/// stored here; they go straight to the meter widget.
	/// </summary>
	private Func<int> _getDistance;
	private Func<int> _getBucks;
	/// <summary>
	/// May be null. In that case no token widget is built and tokens are never polled.
	/// </summary>
	private Func<int> _getTokens;
	private Func<float> _getTimeLeft;
	private Func<BoostState> _getBoostState;
	private Func<int> _getBestStunt;
	
	private MetroLabel _distanceLabel;
	private MetroLabel _bestLabel;
	private MetroWidgetInventory _bucksWidget;
	private MetroWidgetInventory _tokensWidget;
	private MetroLabel _timeLeftLabel;
	private MetroIcon _gasIcon;
	
	/// <summary>
	/// These fields hold the values currently on screen. OnMenuUpdate compares fresh getter results
	/// against them so widgets are rebuilt only on change.
	/// </summary>
	private int _cachedDistance;
	private int _cachedBest;
	private int _cachedBucks;
	private int _cachedTokens;
	private float _cachedTimeLeft;
	private BoostState _cachedBoostState;
	/// <summary>
	/// Chooses how the best label is formatted, and whether the live distance or the best stunt can
	/// raise it during the run.
	/// </summary>
	private ScoreCategory _bestScoreCategory;
	
	/// <summary>
	/// True while BerpTimerCR runs, so a later red-zone update does not start an overlapping pulse.
	/// </summary>
	private bool _isTimeBerping;
	private bool _allowExit;
	
	/// <summary>
	/// Must be called once after the page is created, and it returns this so creation can be
	/// chained. When the category is time, best is in milliseconds, since it is divided by 1000
	/// before formatting.
	/// </summary>
	public MenuHUD Setup (Func<int> getDistance,
	                      Func<int> getBucks,
	                      Func<int> getTokens,
	                      Func<float> getTimeLeft,
	                      Func<BoostState> getBoostState,
	                      Func<float> getGas01,
	                      Func<float> getBoost01,
	                      Func<int> getBestStunt,
	                      int best,
	                      ScoreCategory bestScoreCategory,
	                      bool allowExit
	                      )
	{
		// Save getters
		_getDistance = getDistance;
		_getBucks = getBucks;
		_getTokens = getTokens;
		_getTimeLeft = getTimeLeft;
		_getBoostState = getBoostState;
		_getBestStunt = getBestStunt;
		_allowExit = allowExit;
		_bestScoreCategory = bestScoreCategory;

		// Setup style
		SetStyle(MetroStyle.Transparent);
		
		// Setup root layout
		MetroLayout rootLayout = MetroLayout.Create(Direction.vertical);
		Add(rootLayout);
		
		// create layout to hold distance and bucks readings
		MetroLayout topLayout = MetroLayout.Create(Direction.horizontal);
		topLayout.SetPadding(0, 0.2f);
		rootLayout.Add(topLayout);
		
		// Add pause button
		topLayout.Add(CreatePauseButton());
		topLayout.Add(MetroSpacer.Create(4.0f));

		// CreatePerformanceLayout reads _bestScoreCategory, so the category must be stored before
		// this call.
		topLayout.Add(CreatePerformanceLayout(best));
		
		MetroLayout middleLayout = MetroLayout.Create(Direction.horizontal);
		rootLayout.Add(middleLayout);
		
		// Add spacer
		middleLayout.Add (MetroSpacer.Create(3f));
		middleLayout.Add (CreateTimeWidget());
		middleLayout.Add(MetroSpacer.Create(2f));
		
		MetroLayout verticalLayout = MetroLayout.Create(Direction.vertical);
		middleLayout.Add (verticalLayout);
		
		verticalLayout.Add (CreateBucksWidget ());
		verticalLayout.Add (CreateTokenWidget ());
		
		// Spacer
		rootLayout.Add(MetroSpacer.Create(8f));
		
		MetroLayout bottomLayout = MetroLayout.Create(Direction.vertical);
		bottomLayout.SetMass (2f);
		rootLayout.Add (bottomLayout);
		
		bottomLayout.Add (MetroSpacer.Create());
		bottomLayout.Add (CreateMeterBar(getBoostState, getGas01, getBoost01));
		bottomLayout.Add (MetroSpacer.Create());
		
		// Creates the stunt HUD and passes true only when stunt is the best-score category.
		StuntHUD.Create (_bestScoreCategory == ScoreCategory.stunt);
		
		return this;
	}
	
	/// <summary>
	/// Formats the best label by category. For time, a best of 83500 becomes FormatRacing(83.5).
	/// For distance, 420 becomes the localized prefix plus "420m". Any other category gets the raw
	/// number appended to the localized prefix.
	/// </summary>
	private MetroWidget CreatePerformanceLayout (int best)
	{
		MetroLayout middleLayout = MetroLayout.Create (Direction.vertical);
		
		// Setup distance label
		_cachedDistance = _getDistance();
		_distanceLabel = MetroLabel.Create (CreateDistanceString(string.Empty, _cachedDistance));
		_distanceLabel.SetMass (2);
		_distanceLabel.SetFont(MenuSkin.FontVeryBig);
		_distanceLabel.SetAlignment(MetroAlign.Right);
		_distanceLabel.SetPadding(0.2f, 0);
		middleLayout.Add(_distanceLabel);
		
		// Setup best label
		_cachedBest = best;
		string bestStr = string.Empty;
		switch(_bestScoreCategory)
		{
		case ScoreCategory.time:
			bestStr = CreateTimeString("txt_menuHUDbest", best/1000f);
			break;
		case ScoreCategory.distance:
			bestStr = CreateDistanceString("txt_menuHUDbest", best);
			break;
		default:
			bestStr = "txt_menuHUDbest".Localize() + best;
			break;
		}
		_bestLabel = MetroLabel.Create(bestStr);
		_bestLabel.SetAlignment(MetroAlign.Right);
		_bestLabel.SetPadding(0.2f, 0);
		middleLayout.Add(_bestLabel);
		return middleLayout;
	}
	
	private MetroWidget CreateTimeWidget ()
	{
		// Create score text
		_cachedTimeLeft = _getTimeLeft();
		_timeLeftLabel = MetroLabel.Create (CreateTimeString(string.Empty, _cachedTimeLeft));
		// The label is hidden when the starting time left is zero or less. OnMenuUpdate changes
		// its text and color but never its visibility.
		_timeLeftLabel.SetActive(_cachedTimeLeft > 0);
		
		return _timeLeftLabel;
	}
	
	private MetroWidget CreateTokenWidget()
	{
		// Without a token getter, a plain spacer fills the slot and _tokensWidget stays null.
		// OnMenuUpdate checks the getter again before touching the widget.
		if(_getTokens != null)
		{
			// Create token widget
			_cachedTokens = _getTokens();
			_tokensWidget = MetroWidgetInventory.Create(new LootItemAmount(LootItemFactory.LOOT_TOKEN, _cachedTokens), 0.35f, Direction.horizontal, MenuSkin.FontMedium, false);
			_tokensWidget.SetAlignment(MetroAlign.Right);
			_tokensWidget.SetPadding (0.2f, 0);
		}
		else
		{
			return MetroSpacer.Create();
		}
		return _tokensWidget;
	}
	
	private MetroWidget CreateBucksWidget()
	{
		// Create bucks widget
		_cachedBucks = _getBucks ();
		_bucksWidget = MetroWidgetInventory.Create(new LootItemAmount(LootItemFactory.LOOT_BUCK, _cachedBucks), 0.5f, Direction.horizontal, MenuSkin.FontMedium, false);
		_bucksWidget.SetAlignment(MetroAlign.Right);
		_bucksWidget.SetPadding (0.2f, 0);
		return _bucksWidget;
	}
	
	private MetroWidget CreatePauseButton ()
	{
		MetroButton button = MetroButton.Create (MetroStyle.Transparent);
		button.AddSpecialKey (KeyCode.Escape);
		button.SetConstraint (MetroConstraint.Square);
		button.OnButtonClicked += () => {
			ShowPauseMenu ();
		};
		button.SetPadding(0);
		button.Add (MetroIcon.Create (GameSpriteID.ICONPAUSE, 1.25f));
		return button;
	}
	
	private MetroWidget CreateMeterBar (Func<BoostState> getBoostState, Func<float> getGas01, Func<float> getBoost01)
	{
		// Seeds the boost-state cache. The icon starts as the gas item whatever this state is, and
		// it is swapped only when a later state differs.
		_cachedBoostState = getBoostState();
		
		MetroLayout layout = MetroLayout.Create (Direction.horizontal);
		layout.SetPadding(0.2f, 0);
		layout.SetFixedSize(0.4f);
		_gasIcon = MetroIcon.Create (LootItemVisual.Create (LootItemFactory.Create (LootItemFactory.LOOT_GAS), 0.5f).gameObject);
		layout.Add (_gasIcon);
		
		WidgetBoostMeter gauge = WidgetBoostMeter.Create (getBoostState, getGas01, getBoost01);
		gauge.SetMass (8);
		layout.Add (gauge);
		layout.Add (MetroSpacer.Create());
		return layout; 
	}
	
	/// <summary>
	/// An empty prefix skips localization, so ("", 250) gives "250m".
	/// </summary>
	private string CreateDistanceString (string prefix, int distance)
	{
		return (!string.IsNullOrEmpty(prefix) ? prefix.Localize() : string.Empty) + distance + "m";
	}
	
	private string CreateTimeString (string prefix, float time)
	{
		return (!string.IsNullOrEmpty(prefix) ? prefix.Localize() : string.Empty) + TimeUtil.FormatRacing(time);
	}
	
	/// <summary>
	/// At 15 or less, the color blends from yellow toward red. For example, 10 gives
	/// InverseLerp(15, 5, 10) = 0.5, halfway between. At 5 or less it is solid red, and each change
	/// with time above zero starts a pulse if none is running. Above 15, the color is left
	/// unchanged.
	/// </summary>
	private void UpdateTimeLeftLabel(float timeLeft)
	{
		const float beginTimeRed = 5f;
		const float beginTimeYellow = 15f;
		
		if (timeLeft <= beginTimeRed)
		{
			_timeLeftLabel.SetColor(Color.red);
			if(timeLeft > 0 && !_isTimeBerping)
			{
				StartCoroutine(BerpTimerCR(2));
			}
		}
		else if(timeLeft <= beginTimeYellow)
		{
			_timeLeftLabel.SetColor(Color.Lerp(Color.yellow, Color.red, Mathf.InverseLerp(beginTimeYellow, beginTimeRed, timeLeft)));
		}
	}
	
	
	private string CreateKPHString(float kph)
	{
		return "KPH: " + Mathf.RoundToInt(kph);
	}
	
	protected override void OnMenuUpdate ()
	{
		int distance = _getDistance();
		// Only growth redraws the label. A smaller value leaves the previous number on screen.
		if(distance > _cachedDistance)
		{
			_cachedDistance = distance;
			_distanceLabel.SetText(CreateDistanceString(string.Empty, _cachedDistance));
		}
	
		// In distance mode the live distance is compared against the best, and in stunt mode the
		// best-stunt getter is used. Beating the best turns the label gold. The time category
		// never updates the best label here.
		if(_bestScoreCategory == ScoreCategory.distance)
		{
			if(distance > _cachedBest)
			{
				_cachedBest = distance;
				_bestLabel.SetText(CreateDistanceString("txt_menuHUDbest", _cachedBest));
				_bestLabel.SetColor(MenuSkin.ColorGold);
			}
		}
		else if(_bestScoreCategory == ScoreCategory.stunt)
		{
			int currentBestStunt = _getBestStunt();
			if(currentBestStunt > _cachedBest)
			{
				_cachedBest = currentBestStunt;
				_bestLabel.SetText("txt_menuHUDbest".Localize() + _cachedBest);
				_bestLabel.SetColor(MenuSkin.ColorGold);
			}
		}
		
		int bucks = _getBucks();
		if(bucks > _cachedBucks)
		{
			_cachedBucks = bucks;
			_bucksWidget.UpdateInventory(new LootItemAmount(LootItemFactory.LOOT_BUCK, _cachedBucks));
		}
		
		if (_getTokens != null) 
		{
			int tokens = _getTokens ();
			if(tokens > _cachedTokens)
			{
				_cachedTokens = tokens;
				_tokensWidget.UpdateInventory(new LootItemAmount(LootItemFactory.LOOT_TOKEN, _cachedTokens));
			}
		}
		
		float timeLeft = _getTimeLeft();
		// Any change, up or down, redraws the timer and re-runs the color thresholds.
		if(timeLeft != _cachedTimeLeft)
		{
			_cachedTimeLeft = timeLeft;
			_timeLeftLabel.SetText(CreateTimeString(string.Empty, _cachedTimeLeft));
			UpdateTimeLeftLabel(_cachedTimeLeft);
		}
		
		BoostState boostState = _getBoostState();
		if(_cachedBoostState != boostState)
		{
			_cachedBoostState = boostState;
			
			MetroIcon newGasIcon = null;
			// Boost and mega boost get their own icons. Every other state falls back to the gas
			// item visual.
			if(_cachedBoostState == BoostState.boost)
			{
				newGasIcon = MetroIcon.Create(GameSpriteID.ICONBOOST, 0.8f);
			}
			else if(_cachedBoostState == BoostState.megaBoost)
			{
				newGasIcon = MetroIcon.Create(GameSpriteID.ICONMEGABOOST, 0.8f);
			}
			else
			{
				newGasIcon = MetroIcon.Create(LootItemVisual.Create (LootItemFactory.Create (LootItemFactory.LOOT_GAS), 0.5f).gameObject);
			}
			// The new icon takes the old one's place and the old one is destroyed. The field must
			// then point at the new icon so the next swap replaces the right widget.
			_gasIcon.Replace (newGasIcon).Destroy ();
			_gasIcon = newGasIcon;
		}
		
		base.OnMenuUpdate();
	}

	/// <summary>
	/// Pulses the label with a Berp ease, growing from 1 to scale over one 0.25 RealtimeDuration
	/// and back over another. It then restores the exact starting scale and clears the flag.
	/// </summary>
	private IEnumerator BerpTimerCR (float scale)
	{
		_isTimeBerping = true;
		Vector3 fromScale = _timeLeftLabel.transform.localScale;
		
		RealtimeDuration delay = new RealtimeDuration(0.25f);
		while (!delay.IsDone())
		{
			_timeLeftLabel.transform.localScale = fromScale * Mathfx.Berp(1, scale, delay.Value01());
			yield return null;
		}
		
		delay = new RealtimeDuration(0.25f);
		while (!delay.IsDone())
		{
			_timeLeftLabel.transform.localScale = fromScale * Mathfx.Berp(scale, 1, delay.Value01());
			yield return null;
		}

		_timeLeftLabel.transform.localScale = fromScale;
		_isTimeBerping = false;
	}
	
	/// <summary>
	/// Unity calls this on both pause and resume; only entering pause opens the pause page.
	/// </summary>
	private void OnApplicationPause (bool pause)
	{
		if(pause)
			ShowPauseMenu();
	}
	
	/// <summary>
	/// The top-of-stack check stops a second pause page from stacking when Escape or an application
	/// pause arrives while already paused.
	/// </summary>
	private void ShowPauseMenu ()
	{
		if (MetroMenuStack.Instance.Peek () == this) {
			MenuPause menu = MetroMenuPage.Create<MenuPause> ().Setup (_allowExit);
			menu.PagePushedSound = PagePushedSound.pause;
			menu.PagePoppedSound = PagePoppedSound.pause;
			MetroMenuStack.Instance.Push (menu);
		}
	}
	
	public void OnKeyPressed (KeyCode keyCode)
	{
		if(keyCode == KeyCode.Escape)
		{
			ShowPauseMenu();
		}
	}
		
	
}
