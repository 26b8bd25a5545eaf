/*
 * Defines the shared style instances and the style classes whose Apply configures a widget. The
 * static fields of MetroStyle are single instances built at class initialization, several of them
 * from MenuSkin fonts and colors. Subclasses either chain to base.Apply and then adjust the
 * result, or replace it entirely.
 */
using UnityEngine;

public class MetroStyle {
	public static MetroStyle CloudOptions = new MetroStyleCloudOptions(MetroAlign.Left, true);
	public static MetroStyle Default = new MetroStyleDefault();
	public static MetroStyle DefaultWithBackground = new MetroStyleDefaultWithBackground();
	public static MetroStyle DefaultLayout = new MetroStyleDefaultLayout();
	public static MetroStyle Title = new MetroStyleTitle();
	public static MetroStyle SubTitle = new MetroStyleSubTitle();
	public static MetroStyle Paragraph = new MetroStyleParagraph(MenuSkin.ColorBrown);
	public static MetroStyle Number    = new MetroStyleNumber(Color.white, 1f);
	public static MetroStyle Tab = new MetroStyleTab(false);
	public static MetroStyle TabSelected = new MetroStyleTab(true);
	public static MetroStyle Transparent = new MetroStyleTransparent();
	public static MetroStyle ButtonHighlight = new MetroStyleButtonHighlight();
	public static MetroStyle StatusBar = new MetroStyleStatusBar();
	public static MetroStyle StuntText = new MetroStyleStuntText();
	public static MetroStyle LandingText = new MetroStyleLandingText();
	public static MetroStyle MultipleIdentities = new MetroStyleMultipleIdentities();
	public static MetroStyle ButtonPrimary = new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig);
	public static MetroStyle ButtonSecondary = new MetroStyleMenuButton(MenuSkin.ColorButtonYellow, MenuSkin.FontBig);
	public static MetroStyle PopupBackground = new MetroStylePopupBackground();
	public static MetroStyle Badge = new MetroStyleBadge();
	public static MetroStyle NavigationBar = new MetroStyleNavigationBar();
	public static MetroStyle Header = new MetroStyleHeader();
	public static MetroStyle HeaderInfo = new MetroStyleHeaderInfo(MenuSkin.FontMedium);
	public static MetroStyle HeaderBack = new MetroStyleHeaderBack();
	public static MetroStyle StatsLabel = new MetroStyleStats(MenuSkin.ColorButtonYellow);
	public static MetroStyle StatsValue = new MetroStyleStats(Color.white);
	public static MetroStyle StatsBonus = new MetroStyleStats(MenuSkin.ColorButtonBlue);
	public static MetroStyle Level = new MetroStyleLevel(MenuSkin.FontSmall);
	public static MetroStyle LevelBig = new MetroStyleLevel(MenuSkin.FontBig);
	public static MetroStyle StoreItem = new MetroStyleStoreItem();
	public static MetroStyle FramedLayout = new MetroStyleFramedLayout();
	public static MetroStyle ButtonDisabled = new MetroStyleButtonDisabled();
	public static MetroStyle ShowroomHeader = new MetroStyleShowroomHeader();
	public static MetroStyle ShowroomReward = new MetroStyleShowroomReward();
	public static MetroStyle PachinkoExtraBalls = new MetroStylePachinkoExtraBalls();

	/// <summary>
	/// The base style does nothing, so a subclass that calls base.Apply here adds nothing from it.
	/// </summary>
	public virtual void Apply(MetroWidget widget) {}
}

public class MetroStyleDefault : MetroStyle {
	public override void Apply(MetroWidget widget) {
		base.Apply(widget);
		// Padding is reset to 0 first. The button branch below then raises it to 0.1 for buttons.
		widget.SetPadding(0f);

		// These checks are independent ifs, so a widget that matches several types receives every
		// matching setup.
		if (widget is MetroMenuPage) {
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MenuBackground));
		}

		if (widget is MetroButton) {
			MetroButton button = (widget as MetroButton);
			button.SetPadding(0.1f);
			button.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Button));
			button.AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9ButtonPressed));
			button.SetColor(MenuSkin.ColorButtonYellow);
		}

		if (widget is MetroLabel) {
			widget.SetFont(MenuSkin.FontDefault);
			widget.SetColor(Color.white);
		}
	}
}

public class MetroStyleButtonHighlight : MetroStyleDefault {
	public override void Apply(MetroWidget widget) {
		// For buttons, base.Apply is skipped. Buttons get only a solid red background, with no
		// padding, pressed background or color from the default style.
		if (widget is MetroButton) {
			widget.AddBackground(new MetroBackgroundSolid(MenuSkin.ColorButtonRed));
		} else {
			base.Apply(widget);
		}
	}
}

public class MetroStyleDefaultWithBackground : MetroStyleDefault {
	public override void Apply(MetroWidget widget) {
		base.Apply(widget);
		// This runs after the default style, so a button ends with padding 0 rather than the 0.1
		// the default gave it.
		widget.SetPadding(0f);
		widget.AddBackground(new MetroBackgroundSolid(MenuSkin.ColorBackgroundDefault));
	}
}

public class MetroStyleDefaultLayout : MetroStyleDefault {
	public override void Apply(MetroWidget widget) {
		base.Apply(widget);
		// The white header background is added after any background the default style already
		// added, such as the menu background for a MetroMenuPage.
		widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderWhite));
	}
}

public class MetroStyleTransparent : MetroStyle {
	public override void Apply(MetroWidget widget) {
		// Only the background is cleared; padding, fonts and colors are left as they were.
		widget.ClearBackground();
	}
}
