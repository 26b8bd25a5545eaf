/*
 * Exercises the in-game mailbox against the online stub. Online.Start launches a game from either
 * a fresh state file or a seed, and tests open the mail page and tap rows. Online.Me then reads
 * back the player's saved mail to confirm what each action stored on the server. Open is the
 * shared step: it taps a title, waits for the wanted action button, lets it settle, and taps it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameHarness;

public class MailTests
{
	[Fact]
	public void MailboxListsReadyMessagesNewestFirstAndDeletesThem()
	{
		// A fresh state file lets the test read what the server saved after the deletions.
		string state = Online.NewStateFile();
		using (GameHarness game = Online.Start(null, "--state", state))
		{
			game.Tap("[iconMail]");
			Assert.True(game.RunUntil(() => game.Shows("Welcome!"), 5), Dump(game));
			string[] titles = { "Welcome!", "News", "Gold pack", "Our other game" };
			int[] y = titles.Select(t => Online.Y(game, t)).ToArray();
			// Newest first means earlier titles in the array sit higher, with a larger y, since y
			// grows upward.
			Assert.True(y[0] > y[1] && y[1] > y[2] && y[2] > y[3] && y[3] > 0, Dump(game));
			foreach (string title in titles)
			{
				// Each row is removed through its own remove icon, and the wait confirms it has
				// gone before the next one.
				Online.TapOnRow(game, title, "[iconRemove]");
				Assert.True(game.RunUntil(() => !game.Shows(title), 5), Dump(game));
			}
			Assert.True(game.Shows("No messages"), Dump(game));
			// No mail remains in the saved player record.
			Assert.Empty(Online.Me(state)["Mail"].AsObject());
		}
	}

	[Fact]
	public void MessagesShowWhenReadyAndGoWhenExpired()
	{
		using (GameHarness game = Online.Start(null, "--seed", Online.Data("mail-seed.json")))
		{
			game.Tap("[iconMail]");
			Assert.True(game.RunUntil(() => game.Shows("Short offer"), 5), Dump(game));
			// "Later news" is not ready at first. Within 12 s it appears above "Short offer", and
			// later "Short offer" expires while "Later news" stays.
			Assert.False(game.Shows("Later news"));
			Assert.True(game.RunUntil(() => game.Shows("Later news"), 12), Dump(game));
			Assert.True(Online.Y(game, "Later news") > Online.Y(game, "Short offer"));
			Assert.True(game.RunUntil(() => !game.Shows("Short offer"), 12), Dump(game));
			Assert.True(game.Shows("Later news"));
		}
	}

	[Fact]
	public void ReadingARewardMessageRedeemsItOnce()
	{
		string state = Online.NewStateFile();
		using (GameHarness game = Online.Start(null, "--state", state))
		{
			game.Tap("[iconMail]");
			game.Tap("Welcome!");
			Assert.True(game.RunUntil(() => game.Shows("Collect"), 5), Dump(game));
			game.Step(0.3f);
			// Opening the message credits 1000 bucks and marks it read before Collect is ever
			// tapped.
			Assert.Equal(1000, Amount(LootItemFactory.LOOT_BUCK));
			Assert.True((bool)Online.Me(state)["Mail"]["welcome"]["IsRead"]);
			game.Tap("Collect");
			Assert.True(game.RunUntil(() => !game.Shows("Collect"), 5));
			game.Step(0.3f);
			game.Tap("Welcome!");
			Assert.True(game.RunUntil(() => game.Shows("Collect"), 5));
			game.Step(1f);
			// Reopening after a longer wait leaves the balance at 1000, so the reward is not paid
			// twice.
			Assert.Equal(1000, Amount(LootItemFactory.LOOT_BUCK));
		}
	}

	[Fact]
	public void MessageActionsOpenTheUrlBuyTheProductAndOpenTheOtherApp()
	{
		string state = Online.NewStateFile();
		// Console output is captured because the OpenURL lines checked below are written there; it
		// is restored in finally.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			using (GameHarness game = Online.Start(null, "--state", state))
			{
				game.Tap("[iconMail]");
				Open(game, "News", "Open");
				Assert.Contains("OpenURL: http://www.game-site.example/news", output.ToString());
				Open(game, "Our other game", "Play");
				Assert.Contains("OpenURL: http://www.game-site.example/othergame", output.ToString());

				Open(game, "Gold pack", "Buy");
				// With paid test purchases off, the purchase fails: no gold arrives and the
				// message stays unredeemed.
				Assert.True(game.RunUntil(() => game.Shows("Purchase failed"), 5), Dump(game));
				game.Step(0.3f);
				Assert.Equal(0, Amount(LootItemFactory.LOOT_GOLD));
				Assert.False((bool)Online.Me(state)["Mail"]["gold-pack"]["IsRedeemed"]);
				game.Tap("OK");

				// Enabling paid test purchases lets the same Buy succeed. The flag is cleared in
				// finally, so it does not carry into other tests.
				AppStore.TestPaidPurchases = true;
				Open(game, "Gold pack", "Buy");
				Assert.True(game.RunUntil(() => game.Shows("Gift"), 5), Dump(game));
				Assert.True(Amount(LootItemFactory.LOOT_GOLD) > 0);
				Assert.True((bool)Online.Me(state)["Mail"]["gold-pack"]["IsRedeemed"]);
				game.Step(0.3f);
				game.Tap("Next");
				Assert.True(game.RunUntil(() => !game.Shows("Gift"), 5), Dump(game));
				Open(game, "Gold pack", "Buy");
				// A third Buy finds the message already redeemed.
				Assert.True(game.RunUntil(() => game.Shows("Already collected"), 5), Dump(game));
			}
		}
		finally
		{
			Console.SetOut(console);
			AppStore.TestPaidPurchases = false;
		}
	}

	[Fact]
	public void AnUrgentMessageShowsByItselfOncePerSession()
	{
		using (GameHarness game = Online.Start(null, "--seed", Online.Data("mail-urgent-seed.json")))
		{
			Assert.True(game.RunUntil(() => game.Shows("Read me first."), 5), Dump(game));
			game.Step(0.3f);
			MailMessage urgent = Online.Remote.Mailbox.Messages["urgent"];
			// Shown by itself at start, the urgent message is marked read.
			Assert.True(urgent.IsRead.Value);
			Program.Run("key Escape");
			Assert.True(game.RunUntil(() => !game.Shows("Read me first."), 5), Dump(game));
			// Setting it unread again on the remote side shows that the once-per-session limit,
			// not the read flag, stops a second showing.
			Online.Remote.ExecuteTxn(() => urgent.IsRead.Value = false);
			game.Tap("Shop");
			game.Step(1f);
			Assert.False(game.Shows("Read me first."), Dump(game));
		}
	}

	private static void Open(GameHarness game, string title, string action)
	{
		game.Tap(title);
		Assert.True(game.RunUntil(() => game.Shows(action), 5), Dump(game));
		// The step lets the opened message finish appearing so the action tap lands.
		game.Step(0.3f);
		game.Tap(action);
	}
}
