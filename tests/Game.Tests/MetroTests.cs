using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The Metro toolkit as the game's own pages use it over the menu: layout, taps reaching the top page's enabled
/// buttons only, Escape, and the menu stack's order.
/// </summary>
public class MetroTests
{
	private static MetroMenuStack Stack
	{
		get { return AutoSingleton<MetroMenuStack>.Instance; }
	}

	/// <summary>Screen points (origin bottom left) where the text is listed, top to bottom.</summary>
	private static List<Vector2> Where(GameHarness game, string text)
	{
		return game.Screen().Select(l => Regex.Match(l, @"^(.*) @ \((-?\d+),(-?\d+)\)$"))
			.Where(m => m.Success && m.Groups[1].Value == text)
			.Select(m => new Vector2(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))).ToList();
	}

	private static void TapAt(Vector2 p)
	{
		Program.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
	}

	private static void Push(GameHarness game, MetroMenuPage page)
	{
		Stack.Push(page, MetroAnimation.popup);
		game.Step(0.5f);
	}

	private static void Pop(GameHarness game)
	{
		Stack.Pop(MetroAnimation.popup);
		game.Step(0.5f);
	}

	/// <summary>Records the stack's events and the pages' focus and updates.</summary>
	private class FocusPage : MetroMenuPage
	{
		public static readonly List<string> Log = new List<string>();
		public string Name;
		public int Updates;

		public override void OnFocus()
		{
			Log.Add("focus " + Name);
		}

		protected override void OnMenuUpdate()
		{
			Updates++;
		}
	}

	[Fact]
	public void PopupsShareTheirZonesByFixedSizeMassAndPadding()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Four units high in the middle of a ten-unit screen (96 px a unit): title 0.8, message by mass, buttons
			// 1.2 units high sharing the width less the paddings (0.4 and 0.1 a side) by mass.
			Push(game, MetroMenuPage.Create<MetroPopupAlert>().Setup("Alert title", "Alert text", "Left", "Right", false));
			Assert.Equal(new Vector2(320, 672), Where(game, "Alert title").Single());
			Assert.Equal(new Vector2(320, 499), Where(game, "Alert text").Single());
			Assert.Equal(new Vector2(184, 307), Where(game, "Left").Single());
			Assert.Equal(new Vector2(456, 307), Where(game, "Right").Single());
			Pop(game);

			// PopupBase: 0.75 units off the top and the bottom, then frame paddings (3 - 0.6 + 0.6 + 0.25 high):
			// the title and the button take the two units left, and the message, by mass, nothing.
			Push(game, MetroMenuPage.Create<PopupMessage>().Setup("Message title", "Message text", "Button"));
			Assert.Equal(new Vector2(320, 538), Where(game, "Message title").Single());
			Assert.Equal(new Vector2(320, 499), Where(game, "Message text").Single());
			Assert.Equal(new Vector2(320, 442), Where(game, "Button").Single());
		}
	}

	[Fact]
	public void TapsReachTheTopPageOnlyAndEscapeClosesItsPopup()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			List<string> events = new List<string>();
			Action<MetroMenuPage> pushed = p => events.Add("+" + p.GetType().Name);
			Action<MetroMenuPage> popped = p => events.Add("-" + p.GetType().Name);
			GameEvents.PagePushedEvent += pushed;
			GameEvents.PagePoppedEvent += popped;
			try
			{
				Vector2 shopTab = Where(game, "Shop").Single();
				TapAt(Where(game, "[iconAdd]").Single(p => p.y < 900));
				Assert.True(game.RunUntil(() => game.Shows("Add 5 garage slots?"), 2), string.Join("\n", game.Screen()));

				// The tab under the popup takes no tap; the popup's buttons do.
				TapAt(shopTab);
				Assert.IsType<MenuGarage>(MenuContainer.Instance.GetCurrentContent());
				game.Tap("Buy");
				Assert.True(game.RunUntil(() => game.Shows("Not enough gold"), 2), string.Join("\n", game.Screen()));
				Assert.Equal(new[] { "+PopupLootChangeConfirmation", "-PopupLootChangeConfirmation", "+PopupMessage" }, events);

				Program.Run("key Escape");
				game.Step(0.5f);
				Assert.Same(MenuContainer.Instance, Stack.Peek());
				Assert.Equal("-PopupMessage", events.Last());
				Assert.False(game.Shows("Not enough gold"));

				game.Tap("Shop");
				Assert.IsType<MenuShop>(MenuContainer.Instance.GetCurrentContent());
				Assert.True(game.Shows("Cars") && game.Shows("Gas"), string.Join("\n", game.Screen()));
				Assert.Equal(4, events.Count);

				// On the menu, Escape is the content's back button.
				Program.Run("key Escape");
				Assert.IsType<MenuGarage>(MenuContainer.Instance.GetCurrentContent());
			}
			finally
			{
				GameEvents.PagePushedEvent -= pushed;
				GameEvents.PagePoppedEvent -= popped;
			}
		}
	}

	[Fact]
	public void ADisabledButtonIgnoresTaps()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			WidgetButtonCar car = UnityEngine.Object.FindObjectOfType<WidgetButtonCar>();
			TapAt(PrefabSingleton<CameraGUI>.Instance.Camera.WorldToScreenPoint(car.transform.position));
			Assert.True(game.RunUntil(() => MenuContainer.Instance.GetCurrentContent() is MenuCarInfo && game.Shows("Sell"), 2), string.Join("\n", game.Screen()));

			// With a single car, selling is disabled; the zoom beside it is not.
			game.Tap("Sell");
			game.Step(0.5f);
			Assert.Same(MenuContainer.Instance, Stack.Peek());
			TapAt(Where(game, "[iconZoom]").Single());
			Assert.True(game.RunUntil(() => Stack.Peek() is PopupCarZoom, 2), string.Join("\n", game.Screen()));
		}
	}

	[Fact]
	public void OnlyTheTopPageHasTheFocusAndItsUpdates()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			FocusPage.Log.Clear();
			FocusPage a = MetroMenuPage.Create<FocusPage>();
			a.Name = "a";
			FocusPage b = MetroMenuPage.Create<FocusPage>();
			b.Name = "b";
			Push(game, a);
			Push(game, b);
			int aUpdates = a.Updates;
			game.Step(0.5f);
			Assert.Equal(aUpdates, a.Updates);
			Assert.True(b.Updates > 0);
			Assert.Equal(new[] { "focus a", "focus b" }, FocusPage.Log);

			Pop(game);
			Assert.Same(a, Stack.Peek());
			Assert.True(b == null, "the popped page was not destroyed");
			Assert.Equal(new[] { "focus a", "focus b", "focus a" }, FocusPage.Log);
			Assert.True(a.Updates > aUpdates);
			Pop(game);
			Assert.Same(MenuContainer.Instance, Stack.Peek());
		}
	}
}
