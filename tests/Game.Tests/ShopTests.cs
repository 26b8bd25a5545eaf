/*
 * Drives the shop through menu taps and a few direct calls, then checks balances, tank size,
 * popups and special-offer timing on the profile the GameHarness exposes statically (Profile,
 * Amount). Menu boots a harness to the main menu. OpenShop, TapBuy and See navigate and wait for
 * text, and SetAmount puts a currency at an exact value before a purchase. Paid switches the store
 * to successful purchases for one action only, so each test starts from unpaid answers.
 * SetServerTime moves the backend clock, which the special-offer tests use to cross offer
 * durations and day boundaries.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static GameHarness;

/// <summary>
/// The shop tab, soft-currency and in-app purchases, gas, special offers, from the menu by taps.
/// The app store stand-in answers unpaid unless a test sets AppStore.TestPaidPurchases.
/// </summary>
public class ShopTests
{
	/// <summary>
	/// Adds the difference between the target and the current amount in one transaction. For
	/// example 10 gas and a target of 5 adds −5.
	/// </summary>
	private static void SetAmount(string id, int amount)
	{
		Profile.ExecuteTxn(() => Profile.LootInventory.Add(new LootItemAmount(id, amount - Amount(id))));
	}

	/// <summary>
	/// The caller owns the returned harness and must dispose it, as each test does with using.
	/// </summary>
	private static GameHarness Menu()
	{
		GameHarness game = new GameHarness();
		game.BootToMenu();
		return game;
	}

	/// <summary>
	/// Polls up to the harness's budget of 5 and puts the current screen in the failure message.
	/// </summary>
	private static void See(GameHarness game, string text)
	{
		Assert.True(game.RunUntil(() => game.Shows(text), 5), "not shown: " + text + "\n" + string.Join("\n", game.Screen()));
	}

	/// <summary>Taps the buy button of the product row titled so (the button sits right of the title).</summary>
	private static void TapBuy(GameHarness game, string title)
	{
		// Screen lines have the form "text @ (x,y)". Matching on the title plus " @ (" avoids rows
		// whose titles merely start with it.
		string line = game.Screen().FirstOrDefault(l => l.StartsWith(title + " @ ("));
		Assert.True(line != null, "no product " + title + "\n" + string.Join("\n", game.Screen()));
		// Takes the y value at the end of the line. For example "x25 @ (120,340)" becomes "tap 600
		// 330": a fixed x and 10 above the title.
		int y = int.Parse(Regex.Match(line, @",(-?\d+)\)$").Groups[1].Value);
		Program.Run("tap 600 " + (y - 10));
		game.Step(0.2f);
	}

	private static void OpenShop(GameHarness game, string shop)
	{
		game.Tap("Shop");
		See(game, "Bucks");
		game.Tap(shop);
		game.Step(0.3f);
	}

	/// <summary>
	/// The finally block resets the flag even if the action throws, so a failed assertion can't
	/// leave later purchases paid.
	/// </summary>
	private static void Paid(Action act)
	{
		AppStore.TestPaidPurchases = true;
		try
		{
			act();
		}
		finally
		{
			AppStore.TestPaidPurchases = false;
		}
	}

	[Fact]
	public void ShopTabShowsTheShopsAndEachShopsProducts()
	{
		using (GameHarness game = Menu())
		{
			game.Tap("Shop");
			foreach (string shop in new[] { "Cars", "Gas", "Gold", "Bucks" })
			{
				See(game, shop);
			}
			// The first entry of each row is the shop button and the rest are the product texts
			// expected inside that shop.
			string[][] products =
			{
				new[] { "Cars", "Wood crate", "Silver crate", "Gold crate" },
				new[] { "Gas", "Free gas", "Fill up", "Bigger tank" },
				new[] { "Gold", "x25", "x150", "x350", "$0.99", "Like", "Free gold" },
				new[] { "Bucks", "x1000", "$1.99" },
			};
			foreach (string[] shop in products)
			{
				game.Tap(shop[0]);
				foreach (string product in shop.Skip(1))
				{
					See(game, product);
				}
				// Each shop is left by its back arrow, and the wait for "Bucks" confirms the shop
				// list is back before the next shop is tapped.
				game.Tap("iconBackArrow");
				See(game, "Bucks");
			}
		}
	}

	[Fact]
	public void SoftCurrencyPurchaseSpendsThePriceAndShowsTheRewards()
	{
		using (GameHarness game = Menu())
		{
			// 25 gold, less the 15 left afterwards, means this bucks pack costs 10 gold.
			SetAmount("gold", 25);
			OpenShop(game, "Bucks");
			TapBuy(game, "x1000");
			See(game, "Confirmation");
			game.Tap("Buy");
			See(game, "You got 1000 Bucks!");
			// 25 gold minus the price leaves 15, and the 1000 bucks are added to an empty balance.
			Assert.Equal(15, Amount("gold"));
			Assert.Equal(1000, Amount("buck"));
			game.Tap("Next");
			Assert.True(game.RunUntil(() => !game.Shows("You got 1000 Bucks!"), 5));
		}
	}

	[Theory]
	[InlineData("Bucks", "x1000", "Not enough gold", "x25")]
	[InlineData("Cars", "Wood crate", "Not enough bucks", "x1000")]
	public void UnaffordablePurchaseLeadsToTheShopOfTheMissingCurrency(string shop, string product, string title, string shownProduct)
	{
		using (GameHarness game = Menu())
		{
			OpenShop(game, shop);
			TapBuy(game, product);
			game.Tap("Buy");
			See(game, title);
			// A fresh profile has no gold or bucks and one car, and the refused purchase must
			// leave all of that unchanged.
			Assert.Equal(0, Amount("gold") + Amount("buck"));
			Assert.Equal(1, Profile.CarInventory.Count);
			game.Tap("Shop");
			See(game, shownProduct);

			// Calling the purchase directly, outside the menus, must also refuse it: the callback
			// never runs and no bucks are added.
			bool done = false;
			GameOpExecutor.ShopPurchase(Databases.ProductDB.GetConfig("buckPack1"), r => done = true);
			Assert.False(done);
			Assert.Equal(0, Amount("buck"));
		}
	}

	[Fact]
	public void UnpaidInAppPurchaseShowsTheFailureAndGrantsNothing()
	{
		using (GameHarness game = Menu())
		{
			// Gold is an in-app product, so without Paid the store answers unpaid and the failure
			// popup shows.
			OpenShop(game, "Gold");
			TapBuy(game, "x25");
			See(game, "Purchase failed");
			Assert.Equal(0, Amount("gold"));
			game.Tap("OK");
			Assert.True(game.RunUntil(() => !game.Shows("Purchase failed"), 5));

			// Only the tap runs as paid; the wait for the reward happens after the flag is reset.
			Paid(() => TapBuy(game, "x25"));
			See(game, "You got 25 Gold!");
			Assert.Equal(25, Amount("gold"));
		}
	}

	[Fact]
	public void PaidGasTankUpgradeRaisesTheCapacityAndLeavesTheShop()
	{
		using (GameHarness game = Menu())
		{
			OpenShop(game, "Gas");
			See(game, "Bigger tank");
			Paid(() => TapBuy(game, "Bigger tank"));
			See(game, "Gas refilled!");
			// The upgrade raises the tank maximum to 15 and fills it to that maximum.
			Assert.Equal(15, Profile.LootInventory.VariableInventory["gas"].MaxValue);
			Assert.Equal(15, Amount("gas"));
			game.Tap("Continue");
			Assert.True(game.RunUntil(() => game.Shows("Fill up") && !game.Shows("Gas refilled!"), 5));
			// Once bought, the upgrade row is gone from the gas shop.
			Assert.False(game.Shows("Bigger tank"));
		}
	}

	[Fact]
	public void GasVideoNeedsRoomInTheTankAndGivesGas()
	{
		using (GameHarness game = Menu())
		{
			OpenShop(game, "Gas");
			game.Tap("Watch video");
			See(game, "Your gas tank is already full.");
			// The tank starts full at 10, so the video is refused and gives nothing.
			Assert.Equal(10, Amount("gas"));
			game.Tap("OK");

			SetAmount("gas", 5);
			game.Tap("Watch video");
			See(game, "You received 3 Gas as a gift!");
			// At 5 of 10 the video adds 3, giving 8.
			Assert.Equal(8, Amount("gas"));
		}
	}

	[Fact]
	public void EnergyRefillNeedsRoomAndFillsTheTankForGold()
	{
		using (GameHarness game = Menu())
		{
			SetAmount("gold", 10);
			OpenShop(game, "Gas");
			TapBuy(game, "Fill up");
			game.Tap("Buy");
			See(game, "Your gas tank is already full.");
			// A refill refused on a full tank must not charge any gold.
			Assert.Equal(10, Amount("gold"));
			game.Tap("OK");

			SetAmount("gas", 2);
			TapBuy(game, "Fill up");
			game.Tap("Buy");
			See(game, "Gas refilled!");
			// The refill costs 5 gold, 10 to 5, and sets gas from 2 to the full 10.
			Assert.Equal(5, Amount("gold"));
			Assert.Equal(10, Amount("gas"));
		}
	}

	[Fact]
	public void NoGasPopupStopsARunAndTheVideoLetsItStart()
	{
		using (GameHarness game = Menu())
		{
			// An empty tank blocks starting a run and opens the out-of-gas popup instead.
			SetAmount("gas", 0);
			game.Tap("Random");
			See(game, "Out of gas");
			game.Tap("Watch video");
			See(game, "Random car");
			Assert.Equal(3, Amount("gas"));
		}
	}

	[Fact]
	public void NoGasRefillAfterBuyingGoldKeepsTheMenu()
	{
		using (GameHarness game = Menu())
		{
			SetAmount("gas", 0);
			game.Tap("Random");
			// With no gold the refill can't be paid, which leads through the gold shop and back to
			// the refill question.
			game.Tap("Fill up");
			See(game, "Not enough gold");
			game.Tap("Shop");
			Paid(() => TapBuy(game, "x25"));
			game.Tap("Next");
			See(game, "Refill your gas tank?");
			game.Tap("Yes");
			See(game, "Gas refilled!");
			game.Tap("Continue");
			See(game, "Random car");
			// 25 bought gold minus the 5-gold refill leaves 20.
			Assert.Equal(20, Amount("gold"));
			// The main menu must still be under the popups, shown by its Options button.
			Assert.True(game.Shows("Options"), "the menu was popped:\n" + string.Join("\n", game.Screen()));
		}
	}

	[Fact]
	public void LikeGivesGoldOnceAndTheOfferWallGivesNothing()
	{
		using (GameHarness game = Menu())
		{
			OpenShop(game, "Gold");
			game.Tap("Free gold");
			// The free-gold button only opens the offer-wall placement. Closing it must grant
			// nothing.
			Assert.Equal(PlacementId.OfferwallPlacement.ToString(), Tapjoy.OpenPlacement);
			Tapjoy.ClosePlacement();
			Assert.Equal(0, Amount("gold"));

			game.Tap("Like");
			See(game, "Here is your gift!");
			Assert.Equal(25, Amount("gold"));
			game.Tap("Next");
			game.Tap("iconBackArrow");
			game.Tap("Gold");
			See(game, "x25");
			// After its one reward, the Like row is gone from the gold shop.
			Assert.False(game.Shows("Like"));
		}
	}

	[Fact]
	public void SpecialOfferShownInShopAndGarageIsBoughtOnlyWhenPaid()
	{
		using (GameHarness game = Menu())
		{
			See(game, "Starter pack");
			game.Tap("$2.99");
			See(game, "Purchase failed");
			Assert.Equal(0, Amount("gold"));
			game.Tap("OK");

			game.Tap("Shop");
			See(game, "Starter pack");
			Paid(() => game.Tap("$2.99"));
			See(game, "Your purchase has been added.");
			Assert.Equal(50, Amount("gold"));
			Assert.Equal(2000, Amount("buck"));
			Assert.Equal(2, Profile.CarInventory.Count);
			// Buying the offer consumes it: it is no longer active and its banner is gone.
			Assert.Null(SpecialOfferHelper.GetActiveOffer());
			Assert.False(game.Shows("Starter pack"));
		}
	}

	[Fact]
	public void SpecialOfferEndsOnTimeAndComesBackTheNextDay()
	{
		using (GameHarness game = Menu())
		{
			// Noon three days ahead keeps the window well clear of midnight and of the real clock.
			DateTime noon = DateTime.UtcNow.Date.AddDays(3).AddHours(12);
			SetServerTime(noon);
			game.Tap("Shop");
			See(game, "Starter pack");
			// Two hours and one minute after noon is past the offer's end, so the banner must
			// disappear.
			SetServerTime(noon.AddHours(2).AddMinutes(1));
			Assert.True(game.RunUntil(() => !game.Shows("Starter pack"), 5));
			Assert.Null(SpecialOfferHelper.GetActiveOffer());

			// Activating again the same day gives nothing; only the next day brings the offer
			// back.
			SpecialOfferHelper.TryActivateSpecialOffer("MenuShop");
			Assert.Null(SpecialOfferHelper.GetActiveOffer());
			SetServerTime(noon.AddDays(1));
			SpecialOfferHelper.TryActivateSpecialOffer("MenuShop");
			Assert.Equal("starterPack", SpecialOfferHelper.GetActiveOffer().Config.SpecialOfferId);
		}
	}

	[Fact]
	public void SpecialOfferStartsOnlyAtItsPlacementsAndLevels()
	{
		using (GameHarness game = Menu())
		{
			DateTime noon = DateTime.UtcNow.Date.AddDays(3).AddHours(12);
			SetServerTime(noon);
			Assert.Null(SpecialOfferHelper.GetActiveOffer());
			// Replaces the offer table with two rows. "mid" is limited to the MenuShop placement
			// and levels 2–5. "once" is limited to the "Elsewhere" placement, levels 1–20, and
			// shown only once.
			Databases.SpecialOfferDB.ParseConfig(
				"SpecialOfferId\tTitle\tDescription\tPictureURL\tProductId\tPlacements\tLevelRequiredMin\tLevelRequiredMax\tScheduling\tDuration\tWeight\tShowOnlyOnce\tShowInterstitial\tColor\n" +
				"mid\tt\td\t\tspecialOfferStarter\t[\"MenuShop\"]\t2\t5\talways\t60\t1\tfalse\tfalse\t#FFFFFF\n" +
				"once\tt\td\t\tspecialOfferStarter\t[\"Elsewhere\"]\t1\t20\talways\t60\t1\ttrue\tfalse\t#FFFFFF\n");

			SpecialOfferHelper.TryActivateSpecialOffer("MenuShop");
			Assert.Null(SpecialOfferHelper.GetActiveOffer());
			// Activation is tried at a high XP and then at a low one; only after this loop is
			// "mid" expected to be active.
			foreach (int xp in new[] { 19000, 100 })
			{
				Profile.ExecuteTxn(() => Profile.XP.Value = xp);
				SpecialOfferHelper.TryActivateSpecialOffer("MenuShop");
			}
			Assert.Equal("mid", SpecialOfferHelper.GetActiveOffer().Config.SpecialOfferId);
			// A widget is made only for a placement listed in the active offer's row.
			Assert.Null(SpecialOfferHelper.CreateSpecialOfferWidget("MenuGarage", o => { }));
			Assert.NotNull(SpecialOfferHelper.CreateSpecialOfferWidget("MenuShop", o => { }));

			SetServerTime(noon.AddMinutes(2));
			SpecialOfferHelper.TryActivateSpecialOffer("Elsewhere");
			// At a different placement the show-once row becomes the active offer.
			Assert.Equal("once", SpecialOfferHelper.GetActiveOffer().Config.SpecialOfferId);
			SetServerTime(noon.AddDays(1));
			SpecialOfferHelper.TryActivateSpecialOffer("Elsewhere");
			// A day later, "once" doesn't start again at its placement, as its show-only-once flag
			// is set.
			Assert.Null(SpecialOfferHelper.GetActiveOffer());
		}
	}

	/// <summary>
	/// Passes the time as Unix milliseconds. The UTC offset of zero makes the value independent of
	/// the machine's time zone.
	/// </summary>
	private static void SetServerTime(DateTime utc)
	{
		AutoSingleton<BackendTime>.Instance.SetServerTime(new DateTimeOffset(utc, TimeSpan.Zero).ToUnixTimeMilliseconds());
	}
}
