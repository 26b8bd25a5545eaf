/*
 * Shows a car's thumbnail with up to four overlays, each in its own slot: main, disabled mask, XP,
 * and bottom tag. Putting a new overlay in a slot destroys the one already there, so overlays in
 * one slot never stack. The widget listens to the car's changes to redraw the thumbnail once it
 * exists. It stops listening in Cleanup.
 */
using UnityEngine;

/// <summary>
/// A car's thumbnail (requested from CarThumbnailManager when missing) with its overlays: the
/// default one (broken or new), in use, disabled, XP bonus, and a bottom tag with one value.
/// </summary>
public class WidgetCar : MetroWidget
{
	public enum BottomInfo { None, Level, Value, Speed }

	private CarProfile _car;
	private MetroWidget _icon;
	/// <summary>
	/// Shared by the broken, in-use and new-badge overlays, so only one of them can show at a time.
	/// </summary>
	private MetroWidget _overlay;
	private MetroWidget _disabledOverlay;
	private MetroWidget _xpOverlay;
	private MetroWidget _bottom;

	public static WidgetCar Create(CarProfile car)
	{
		WidgetCar widget = new GameObject(typeof(WidgetCar).ToString()).AddComponent<WidgetCar>();
		widget._car = car;
		widget.ShowThumbnail();
		car.AddChangeListener(widget.OnCarChanged);
		// A broken car gets the repair overlay and never the new badge, even if it is new.
		if (AutoSingleton<CarManager>.Instance.IsCarBroken(car))
		{
			widget.AddRepairOverlay(true);
		}
		else if (car.IsNew())
		{
			widget.SetOverlay(ref widget._overlay, MetroIcon.Create(MenuSpriteID.BADGERED, 0.5f).SetAlignment(MetroAlign.TopRight));
		}
		return widget;
	}

	#region Thumbnail

	private void ShowThumbnail()
	{
		Texture2D texture = CarThumbnailManager.GetThumbnail(_car);
		// The empty-slot icon stands in until a thumbnail exists. The request below should lead to
		// a "thumbnail" change on the car, which calls ShowThumbnail again.
		MetroWidget icon = texture != null ? MetroPng.CreateFromTexture(texture).SetScale(0.4f) : MetroIcon.Create(MenuSpriteID.ICONEMPTYSLOT);
		if (texture == null)
		{
			AutoSingleton<CarThumbnailManager>.Instance.CreateCarThumbnail(_car);
		}
		if (_icon != null)
		{
			// Replacing in place keeps the thumbnail at the same child position, below any
			// overlays already added.
			_icon.Replace(icon).Destroy();
		}
		else
		{
			// On first show the thumbnail goes at index 0, so overlays added later come after it.
			Insert(0, icon);
		}
		_icon = icon;
	}

	private void OnCarChanged(CarProfile car, object context)
	{
		if ("thumbnail".Equals(context))
		{
			ShowThumbnail();
		}
	}

	protected override void Cleanup()
	{
		// Without this, the car profile would keep calling OnCarChanged on a destroyed widget.
		_car.RemoveChangeListener(OnCarChanged);
		base.Cleanup();
	}

	#endregion

	#region Overlays

	/// <summary>
	/// Puts the widget in the slot (destroying what was there; null only clears it) over the car.
	/// </summary>
	private void SetOverlay(ref MetroWidget slot, MetroWidget widget)
	{
		if (slot != null)
		{
			slot.Destroy();
		}
		slot = widget;
		if (widget != null)
		{
			Add(widget);
		}
	}

	/// <summary>
	/// Makes a coloured text tag inside a vertical column of spacers. Top puts the tag first,
	/// Bottom puts it last, and any other alignment puts it between two spacers, in the middle.
	/// </summary>
	private static MetroWidget Tag(string text, MetroAlign alignment, Color color)
	{
		MetroLayout column = MetroLayout.Create(Direction.vertical);
		// Mass 0.3 makes the tag a thin band against the full-size spacers around it.
		MetroSpacer tag = MetroSpacer.Create(0.3f);
		tag.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TextTag));
		tag.SetColor(color);
		tag.Add(MetroLabel.Create(new MetroStyleCarButtonOverlay(), text));
		if (alignment != MetroAlign.Top)
		{
			column.Add(MetroSpacer.Create());
		}
		column.Add(tag);
		if (alignment != MetroAlign.Bottom)
		{
			column.Add(MetroSpacer.Create());
		}
		return column;
	}

	public void AddRepairOverlay(bool showIcon)
	{
		MetroWidget overlay = MetroSpacer.Create();
		overlay.Add(Tag("txt_carBroken", MetroAlign.Center, MenuSkin.ColorButtonRed));
		if (showIcon)
		{
			overlay.Add(MetroIcon.Create(MenuSpriteID.ICONREPAIR, 0.5f).SetAlignment(MetroAlign.TopLeft));
		}
		SetOverlay(ref _overlay, overlay);
	}

	public void AddInUseOverlay(string text, int layer)
	{
		SetOverlay(ref _overlay, Tag(text, MetroAlign.Center, MenuSkin.ColorButtonBlue));
	}

	public void ClearOverlay()
	{
		SetOverlay(ref _overlay, null);
	}

	public void AddDisabledOverlay(int layer)
	{
		MetroSpacer mask = MetroSpacer.Create();
		mask.AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));
		SetOverlay(ref _disabledOverlay, mask);
	}

	public void RemoveDisabledOverlay()
	{
		SetOverlay(ref _disabledOverlay, null);
	}

	public void AddXPBonusOverlay(float percentage, int layer)
	{
		// The percentage is rounded before it is inserted into the text, so 12.5 shows as 12 and
		// 12.6 as 13.
		SetOverlay(ref _xpOverlay, Tag("txt_menuShopBonus".Localize(Mathf.RoundToInt(percentage)), MetroAlign.Top, MenuSkin.ColorButtonGreen));
	}

	public void AddXPBonusBadge(int layer)
	{
		SetOverlay(ref _xpOverlay, Tag("txt_widgetXP", MetroAlign.Top, MenuSkin.ColorButtonGreen));
	}

	public void ClearXPOverlay()
	{
		SetOverlay(ref _xpOverlay, null);
	}

	/// <summary>
	/// The tag under the car: its level, its sell value or its top speed (km/h), or none.
	/// </summary>
	public void ShowBottomInfo(BottomInfo info)
	{
		// Multiplying by 3.6 turns metres per second into km/h; for example, 25 becomes 90 km/h.
		string text = info == BottomInfo.Level ? "txt_accountLevel".Localize(_car.GetLevel())
			: info == BottomInfo.Value ? SellHelper.GetSellPrice(_car).Amount.ToString()
			: info == BottomInfo.Speed ? Mathf.RoundToInt(_car.GetMaxSpeed() * 3.6f) + " km/h" : null;
		// None gives null text, which only clears the bottom slot.
		SetOverlay(ref _bottom, text == null ? null : Tag(text, MetroAlign.Bottom, MenuSkin.ColorDarkBrown));
	}

	#endregion
}
