/*
 * Draws a car card: a framed thumbnail or car icon, a tag with name, stars and sell value, a zoom
 * button, and a repair countdown for broken cars. Setup builds everything once. While enabled, the
 * card listens to car inventory changes: a repair removes the repair overlay, and a fuse rebuilds
 * the icon and overlays. A card built from a BodyConfig alone has no car, so it shows only the
 * icon and none of the overlays.
 */
using UnityEngine;
using System;
using System.Collections;

public class WidgetCarCard:MetroWidget
{
	private MetroWidget _zoomOverlay = null;
	private MetroWidget _repairOverlay = null;
	private	CarProfile _car = null;
	private float _scale;
	private int _carLevel;
	private bool _showName;
	private bool _showValue;

	public WidgetCarCard()
	{
	}
	
	/// <summary>
	/// Set to false when no icon could be made for the car or config; a close icon then takes the
	/// icon's place.
	/// </summary>
	public bool IsValidCar { get; private set; }
	
	public static WidgetCarCard Create(BodyConfig config, float scale, bool showName = true, bool showValue = true)
	{
		GameObject go = new GameObject("WidgetCarCard");
		return go.AddComponent<WidgetCarCard>().Setup(null, config, scale, showName, showValue);
	}
	
	public static WidgetCarCard Create(CarProfile car, float scale, bool showName = true, bool showValue = true)
	{
		GameObject go = new GameObject("WidgetCarCard");
		return go.AddComponent<WidgetCarCard>().Setup(car, car.GetBodyConfig(), scale, showName, showValue);
	}
	
	/// <summary>
	/// car may be null here; config is used only in that case.
	/// </summary>
	public WidgetCarCard Setup(CarProfile car, BodyConfig config, float scale, bool showName, bool showValue)
	{	
		_car = car;
		_scale = scale;
		_showName = showName;
		_showValue = showValue;
		
		IsValidCar = true;
		
		AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
		
		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		this.Add(layout);
		
		layout.Add(MetroSpacer.Create(0.6f));

		MetroIcon carIcon;
		if (_car != null)
		{
			// A thumbnail texture is preferred. Without one, a live icon is built at half the
			// scale and aligned to the bottom.
			Texture2D thumbnail = CarThumbnailManager.GetThumbnail(_car);
			if (thumbnail != null)
			{
				carIcon = MetroPng.CreateFromTexture(thumbnail);
				carIcon.SetScale(_scale);
				carIcon.SetOffset(new Vector3(0f, -0.1f, -0.2f));
			}
			else
			{
				carIcon = WidgetIconCar.Create(_car, true, 0.5f * _scale);
				carIcon.SetAlignment(MetroAlign.Bottom);				
				carIcon.SetOffset(new Vector3(0f, 0f, -0.2f));
			}
			
			// Stored so a later fuse event can rebuild the icon at this level.
			_carLevel = car.GetLevel();
		}
		else
		{
			carIcon = WidgetIconCar.Create(config, true, 0.5f * _scale);
		}
		
		if (carIcon == null)
		{
			IsValidCar = false;			
			carIcon = MetroIcon.Create(MenuSpriteID.ICONCLOSE, 4f * _scale);
		}
		layout.Add(carIcon);
		
		layout.Add(MetroSpacer.Create(0.6f));

		if (_car != null)
		{
			AddInfoOverlay(this, _car.GetLevel());
			AddZoomOverlay(this);

			// The repair countdown appears only on cards without a name row, such as the card
			// WidgetCarInfo creates.
			if (!_showName && AutoSingleton<CarManager>.Instance.IsCarBroken(_car))
			{
				AddRepairOverlay(this);
			}
		}

		return this;
	}
	
	private void OnEnable() 
	{	
		// Registered on enable and removed on disable, so a disabled card ignores inventory
		// events.
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.AddInventoryChangeListener(OnCarInventoryChanged);
	}

	private void OnDisable()
	{		
		// The listener is removed only if the manager still exists.
		if (AutoSingleton<GameStateLocalManager>.IsCreated())
		{
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.RemoveInventoryChangeListener(OnCarInventoryChanged);
		}
	}
	
	/// <summary>
	/// Needs a non-null _car. level only selects the sell price; the stars come from the car
	/// itself.
	/// </summary>
	private void AddInfoOverlay(MetroWidget w, int level)
	{
		MetroIcon nameSlice = MetroIcon.Create(MenuSpriteID.ICONSTARTAG, _scale);
		nameSlice.SetColor(WidgetCarBackground.GetCarBackgroundColor(_car));
		nameSlice.SetAlignment(MetroAlign.TopRight);
		w.Add(nameSlice);
		
		MetroLayout metrics = MetroLayout.Create(Direction.vertical);
		nameSlice.Add(metrics);
		
		MetroLayout header = MetroLayout.Create(Direction.horizontal);
		metrics.Add(header);
		
		if (_showName)
		{
			MetroLabel nameLbl = MetroLabel.Create(_car.GetDisplayName().Localize(), null);
			nameLbl.SetAlignment(MetroAlign.Left);
			nameLbl.SetScale(_scale);
			nameLbl.SetPadding(0.15f * _scale, 0.2f * _scale);
			nameLbl.SetOffset(Vector3.back);
			header.Add(nameLbl);
		}
		else
		{
			header.Add(MetroSpacer.Create(_scale));
		}

		header.Add(MetroSpacer.Create(0.75f * _scale));
		
		MetroLayout starLayout = MetroLayout.Create(Direction.horizontal);
		starLayout.SetPadding(0.1f * _scale, 0f);
		header.Add(starLayout);

		int stars = _car.GetStars();
		
		MetroLabel starLbl = MetroLabel.Create(stars.ToString(), null);
		starLbl.SetScale(_scale);
		starLbl.SetFont(MenuSkin.FontBig);
		starLbl.SetAlignment(MetroAlign.Right);
		starLayout.Add(starLbl);
		
		starLayout.Add(MetroIcon.Create(MenuSpriteID.ICONSTARTAGSTAR, _scale));
		
		metrics.Add(MetroSpacer.Create(2f));
		
		if (_showValue)
		{
			// The sell price is taken at the given level, so after a fuse the rebuilt tag shows
			// the value for _carLevel.
			MetroWidgetInventory valueInventory = MetroWidgetInventory.Create(SellHelper.GetSellPrice(_car, level), 0.7f * _scale, Direction.horizontal, true, false);
			valueInventory.GetLabel().SetScale(_scale);
			metrics.Add(valueInventory);
		}
		else
		{
			metrics.Add(MetroSpacer.Create());
		}
	}
	
	private void AddZoomOverlay(MetroWidget w)
	{	
		MetroButton zoomButton = MetroButton.Create(MetroStyle.Transparent);
		// A new popup is created on each click from the car this card holds.
		zoomButton.OnButtonClicked += () => {
			PopupCarZoom popup = MetroMenuPage.Create<PopupCarZoom>().Setup(this._car);
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		};
		
		_zoomOverlay = zoomButton;
		w.Add(zoomButton);
		
		MetroLayout zoomLayout = MetroLayout.Create(Direction.horizontal);
		zoomButton.Add(zoomLayout);
		
		MetroLayout zoomLeft = MetroLayout.Create(Direction.vertical);
		zoomLeft.SetMass(0.25f);
		zoomLayout.Add(zoomLeft);
		
		zoomLeft.Add(MetroSpacer.Create(0.75f));
		zoomLayout.Add(MetroSpacer.Create(0.75f));
		
		MetroButton zoomIcon = MetroButton.Create(MetroStyle.ButtonSecondary);
		zoomIcon.Add(MetroIcon.Create(MenuSpriteID.ICONZOOM, _scale));
		zoomIcon.SetMass(0.25f);
		zoomIcon.SetConstraint(MetroConstraint.Square);
		zoomIcon.SetPadding(-0.05f);


		zoomLeft.Add(zoomIcon);
	}
	
	public void HideZoomOverlay(float time)
	{
		if (_zoomOverlay != null)
		{
			StartCoroutine(HideZoomOverlayCR(time));
		}
	}
	
	/// <summary>
	/// Hides the zoom button and waits one fixed update. It then waits until the widget is active
	/// again, and only then counts time seconds of real time before showing the button. The delay
	/// therefore starts only once the card is visible.
	/// </summary>
	private IEnumerator HideZoomOverlayCR(float time)
	{
		_zoomOverlay.SetActive(false);
		
		yield return new WaitForFixedUpdate();
		while(!IsActive())
		{
			yield return null;
		}
		
		RealtimeDuration delay = new RealtimeDuration(time);
		while(!delay.IsDone())
		{
			yield return null;		
		}
		
		_zoomOverlay.SetActive(true);
	}
	
	private void AddRepairOverlay(MetroWidget w)
	{
		_repairOverlay = MetroLayout.Create(Direction.horizontal);
		w.Add(_repairOverlay);
		
		MetroLayout repairLayout = MetroLayout.Create(Direction.vertical);
		repairLayout.SetMass(0.25f);
		_repairOverlay.Add(repairLayout);
		
		MetroIcon repairIcon = MetroIcon.Create(MenuSpriteID.ICONREPAIR, _scale);
		repairIcon.SetMass(0.25f);
		repairIcon.SetConstraint(MetroConstraint.Square);
		repairIcon.SetPadding(-0.05f);
		repairLayout.Add(repairIcon);
		
		repairLayout.Add(MetroSpacer.Create(0.75f));
		_repairOverlay.Add(MetroSpacer.Create(0.75f));

		MetroPivot pivot = MetroPivot.Create(new Vector3(0.8f, 0f, 0.2f));
		repairIcon.Add(pivot);

		// The timer label calls GetRepairTimeString to refresh its text.
		MetroLabelTimer repairCD = MetroLabelTimer.Create(MetroStyle.Default, GetRepairTimeString);
		repairCD.SetScale(_scale);
		repairCD.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TextTag));
		repairCD.SetPadding(-0.5f, 0.4f);
		pivot.Add(repairCD);
	}

	/// <summary>
	/// Until the backend time is verified, the label shows the broken text instead of a countdown.
	/// </summary>
	private string GetRepairTimeString()
	{
		if (AutoSingleton<BackendTime>.Instance.IsVerified())
		{
			TimeSpan timeLeft = AutoSingleton<CarManager>.Instance.GetRepairTimeLeft(_car);
			// Negative time left means the repair is done. The overlay is removed, but this call
			// still returns the formatted value.
			if (timeLeft.Ticks < 0)
			{
				RemoveRepairOverlay();
			}

			return TimeUtil.FormatTimeLeft((float)timeLeft.TotalSeconds, 2);
		}
		else
		{
			return "txt_carBroken".Localize();
		}
	}
	
	private void RemoveRepairOverlay()
	{
		if (_repairOverlay != null)
		{
			// Setting the field to null makes a second call, from the timer or from the repair
			// event, do nothing.
			_repairOverlay.Remove().Destroy();
			_repairOverlay = null;
		}
	}
	
	/// <summary>
	/// Rebuilds the card with a live icon at the given level; if WidgetIconCar returns null, the
	/// card is left as it was. Only the icon, info tag and zoom button are added back, not the
	/// spacers or the repair overlay that Setup added.
	/// </summary>
	public void UpdateCarIcon(int level)
	{
		MetroIcon carIcon = WidgetIconCar.Create(_car, true, 0.5f * _scale);
		if (carIcon != null)
		{
			Clear();
			_carLevel = level;
			Add(carIcon);
			AddInfoOverlay(this, level);
			AddZoomOverlay(this);
			
			Reflow();
		}		
	}
	
	private void OnCarInventoryChanged(DictDataNode<CarProfile> Inventory, object context)
	{
		// context carries a reason string. Other reasons and non-string contexts are ignored.
		string reason = context as string;
		if (reason != null)
		{			
			switch (reason)
			{
				case "repairCar":
				{
					RemoveRepairOverlay();
					break;
				}
				case "fuseCar":
				{
					// A fuse keeps the stored level, and the icon and overlays are rebuilt from
					// the changed car.
					UpdateCarIcon(_carLevel);
					break;
				}
			}			
		}
	}
}
