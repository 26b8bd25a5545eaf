/*
 * Holds the menu's shared look: fonts, colors, nine-slice textures and layout constants, all
 * reached statically by menu and style code. The fonts, colors and textures are built by static
 * initializers when the class is first used. MetroStyle's own static styles read several of these
 * fields, so MenuSkin is initialized before those styles exist.
 */
using UnityEngine;

public class MenuSkin {
	/// <summary>
	/// 1 &lt;&lt; 4 is 16, a single set bit, so it can be combined with other bit values using OR.
	/// </summary>
	public const int Mask = 1 << 4;

	/// <summary>
	/// 1.618 is the golden ratio rounded to three decimals.
	/// </summary>
	public const float GoldenRatio = 1.618f;

	// Font
	public static MetroFont FontVerySmall    = new MetroFont("Candal12",     0.01f);
	/// <summary>
	/// These are public static and not readonly, so any code can reassign them at runtime and every
	/// later reader sees the new object.
	/// </summary>
	public static MetroFont FontSmall        = new MetroFont("Candal18",     0.01f);
	public static MetroFont FontSmallNoOutline = new MetroFont("Candal18NoOutline", 0f);
	public static MetroFont FontDefault      = new MetroFont("Candal24",     0.02f);
	public static MetroFont FontMedium       = new MetroFont("Candal30",     0.03f);
	public static MetroFont FontBig          = new MetroFont("Candal40",     0.04f);
	/// <summary>
	/// FontVeryBig and FontBig pass the same second argument of 0.04 and differ only in the font
	/// name.
	/// </summary>
	public static MetroFont FontVeryBig      = new MetroFont("Candal48",     0.04f);
	public static MetroFont FontHuge         = new MetroFont("Candal96",     0.06f);

	// Text colors
	public static Color ColorAttributeSpeed  = ColorUtil.FromHex("#5AD400");
	/// <summary>
	/// Each color is parsed once by ColorUtil.FromHex during static initialization, not on every
	/// access.
	/// </summary>
	public static Color ColorAttributeBoost  = ColorUtil.FromHex("#FFC000");
	public static Color ColorAttributeFlip   = ColorUtil.FromHex("#F44A07");
	public static Color ColorAttributeHP     = ColorUtil.FromHex("#00A8FF");
	public static Color ColorLevel           = ColorUtil.FromHex("#FEBF00");
	public static Color ColorLightBrown      = ColorUtil.FromHex("#8A563F");
	public static Color ColorBrown           = ColorUtil.FromHex("#5B2C18");
	public static Color ColorDarkBrown       = ColorUtil.FromHex("#1C0C05");
	public static Color ColorGold            = ColorUtil.FromHex("#FFE315");

	// Menu color
	public static Color ColorButtonBlue      = ColorUtil.FromHex("#21C1FC");
	public static Color ColorButtonBeige     = ColorUtil.FromHex("#CCBBAA");
	public static Color ColorButtonGreen     = ColorUtil.FromHex("#5ED126");
	public static Color ColorButtonRed       = ColorUtil.FromHex("#E21515");
	public static Color ColorButtonYellow    = ColorUtil.FromHex("#FDBF2D");
	public static Color ColorButtonGray      = ColorUtil.FromHex("#AAAAAA");
	/// <summary>
	/// ColorButtonDisabled and ColorBackgroundDarker are built from the same hex string but are
	/// separate fields, so reassigning one does not change the other.
	/// </summary>
	public static Color ColorButtonDisabled  = ColorUtil.FromHex("#6F7165");
	public static Color ColorGarageSlotOverflow = ColorUtil.FromHex("#994444");

	
	public static Color ColorBackgroundDefault = ColorUtil.FromHex("#E0E4CC");
	public static Color ColorBackgroundDarker = ColorUtil.FromHex("#6F7165");
	
	// Spacer
	public static float HeaderHeight         = 0.64f;
	

	/// <summary>
	/// Alternating row colors, chosen by row parity.
	/// </summary>
	public static Color ColorRowEven         = ColorUtil.FromHex("#FFEBCE");
	public static Color ColorRowOdd          = ColorUtil.FromHex("#FDE2BB");

	public static Color ColorSliderBackground = ColorUtil.FromHex("#5CB9CC");

	public static Color ColorCashGreen = ColorUtil.FromHex("#80E053");

	// Slices
	public static MetroSlice9Texture Slice9Button             = new MetroSlice9Texture("Slice9Button", 16);
	public static MetroSlice9Texture Slice9ButtonPressed      = new MetroSlice9Texture("Slice9ButtonPressed", 16);
	public static MetroSlice9Texture Slice9ButtonTransparent  = new MetroSlice9Texture("Slice9ButtonTransparent", 16);
	/// <summary>
	/// Slice9DisplayFrame is the only texture here built with two numeric arguments; all the others
	/// pass one.
	/// </summary>
	public static MetroSlice9Texture Slice9DisplayFrame       = new MetroSlice9Texture("Slice9DisplayFrame", 40, 22);
	public static MetroSlice9Texture Slice9EmptySlot          = new MetroSlice9Texture("Slice9EmptySlot", 8);
	public static MetroSlice9Texture Slice9EmptySlotPressed   = new MetroSlice9Texture("Slice9EmptySlotPressed", 8);
	public static MetroSlice9Texture Slice9Header             = new MetroSlice9Texture("Slice9Header", 8);
	public static MetroSlice9Texture Slice9HeaderFrame        = new MetroSlice9Texture("Slice9HeaderFrame", 8);
	public static MetroSlice9Texture Slice9HeaderWhite        = new MetroSlice9Texture("Slice9HeaderWhite", 8);
	public static MetroSlice9Texture Slice9HeaderRed          = new MetroSlice9Texture("Slice9HeaderRed", 8);
	public static MetroSlice9Texture Slice9HeaderBeige        = new MetroSlice9Texture("Slice9HeaderBeige", 8);
	public static MetroSlice9Texture Slice9HeaderSpecialOffer = new MetroSlice9Texture("Slice9HeaderSpecialOffer", 8);
	public static MetroSlice9Texture Slice9HudBackground      = new MetroSlice9Texture("Slice9HudBackground", 8);
	public static MetroSlice9Texture Slice9Tab                = new MetroSlice9Texture("Slice9Tab", 8);
	public static MetroSlice9Texture Slice9TabPressed         = new MetroSlice9Texture("Slice9TabPressed", 8);
	public static MetroSlice9Texture Slice9TabActive          = new MetroSlice9Texture("Slice9TabActive", 8);
	public static MetroSlice9Texture Slice9TextTag            = new MetroSlice9Texture("Slice9TextTag", 8);
	/// <summary>
	/// Slice9MenuBackground passes 0 where the other textures pass a positive number.
	/// </summary>
	public static MetroSlice9Texture Slice9MenuBackground     = new MetroSlice9Texture("Slice9MenuBackground", 0);
	public static MetroSlice9Texture Slice9MenuDarkTransparentOverlay = new MetroSlice9Texture("Slice9MenuDarkTransparentOverlay", 16);
	public static MetroSlice9Texture Slice9MenuTag            = new MetroSlice9Texture("Slice9MenuTag", 8);
	public static MetroSlice9Texture Slice9MenuTagSemiTransparent = new MetroSlice9Texture("Slice9MenuTagSemiTransparent", 8);
	public static MetroSlice9Texture Slice9MeterGas           = new MetroSlice9Texture("Slice9MeterGas", 8);
	public static MetroSlice9Texture Slice9MeterBackground    = new MetroSlice9Texture("Slice9MeterBackground", 8);
	public static MetroSlice9Texture Slice9MeterBase          = new MetroSlice9Texture("Slice9MeterBase", 16);
	public static MetroSlice9Texture Slice9MeterFillBlue      = new MetroSlice9Texture("Slice9MeterFillBlue", 16);
	public static MetroSlice9Texture Slice9MeterFillRed       = new MetroSlice9Texture("Slice9MeterFillRed", 16);
	public static MetroSlice9Texture Slice9MeterFillYellow    = new MetroSlice9Texture("Slice9MeterFillYellow", 16);
	public static MetroSlice9Texture Slice9PopupBackground    = new MetroSlice9Texture("Slice9PopupBackground", 16);
	public static MetroSlice9Texture Slice9PopupFrame         = new MetroSlice9Texture("Slice9PopupFrame", 16);
	public static MetroSlice9Texture Slice9Scroller           = new MetroSlice9Texture("Slice9Scroller", 4);

	/// <summary>
	/// These are const, so their values are copied into calling code at compile time, and changing
	/// them requires recompiling every user.
	/// </summary>
	public const float CarWidgetFixedHeight = 1.36f;
	public const float FramedCarWidgetFixedHeight = 1.4f;

	public const float FixedButtonHeight = 1f;
	public const float FixedSliderItemHeight = 1.4f;

	public const float CarIconScale = 0.4f;

	/// <summary>
	/// The value is 5.
	/// </summary>
	public const int CarInventoryWidgetNbCols = 5;
}
