/*
 * Drives the game through the harness against an online server to check social sign-ins: Facebook
 * and Google Play login and logout from options and cloud settings, Facebook login from the
 * ranking screen, a friend's ghost across two starts that share one state file, a Facebook account
 * that belongs to another player, and analytics events kept in the server state. Each test runs
 * its harness inside try/finally so the static fake sign-in values (FB, PlatformSignIn, AppStore)
 * are reset even when an assertion fails. Being static, they would otherwise carry into later
 * tests in the same process. Events flattens the state's analytics entries into category/action
 * strings for comparison.
 */
using System.Linq;
using Xunit;
using static GameHarness;

public class SocialTests
{
	[Fact]
	public void FacebookAndGoogleLogInAsTheConfiguredUsersAndLogOut()
	{
		try
		{
			using (GameHarness game = Online.Start(null))
			{
				// Captures the guest display name before any sign-in, because the last check
				// expects the screen to fall back to it after both logouts.
				string guest = GameSocialHelper.GetLoggedUserName();
				game.Tap("Options");
				game.Tap("FACEBOOK");
				// After the Facebook tap, the screen must show the Facebook name passed through
				// Trunc(13) along with Like us, which replaces the FACEBOOK button.
				Assert.True(game.RunUntil(() => game.Shows(FB.UserName.Trunc(13)) && game.Shows("Like us"), 5), Dump(game));
				Assert.False(game.Shows("FACEBOOK"));

				game.Tap("Settings");
				game.Tap("Cloud settings");
				// With only Facebook signed in, the cloud settings page shows both a Log out and a
				// Log in button.
				Assert.True(game.RunUntil(() => game.Shows("Log out") && game.Shows("Log in"), 5), Dump(game));
				game.Tap("Log in");
				Assert.True(game.RunUntil(() => !game.Shows("Log in"), 5), Dump(game));
				Assert.True(AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().IsLoggedIn());
				// Being signed in is not enough: the Google Play login must carry the configured
				// fake user's id.
				Assert.Equal(PlatformSignIn.GooglePlay.UserId, AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().GetUser().Id);
				Assert.True(game.RunUntil(() => game.Shows(FB.UserName) && game.Shows(PlatformSignIn.GooglePlay.UserName), 5), Dump(game));
				// The first Log out signs Facebook out, so the screen falls back to the Google
				// Play name and Facebook's login reports not logged in.
				game.Tap("Log out");
				Assert.True(game.RunUntil(() => game.Shows(PlatformSignIn.GooglePlay.UserName.Trunc(13)), 5), Dump(game));
				Assert.False(AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().IsLoggedIn());
				// The second Log out signs Google Play out, bringing back the guest name and
				// removing the last Log out button, while the Google login's user id becomes null.
				game.Tap("Log out");
				Assert.True(game.RunUntil(() => game.Shows(guest.Trunc(13)) && !game.Shows("Log out"), 5), Dump(game));
				Assert.True(game.Shows(FB.UserName) && game.Shows(PlatformSignIn.GooglePlay.UserName), Dump(game));
				Assert.Null(AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().GetUser().Id);
			}
		}
		finally
		{
			// Signs both fake providers out so their static state does not reach the next test.
			FB.Logout();
			PlatformSignIn.GooglePlay.Logout();
		}
	}

	/// <summary>A guest has no friends; a Facebook sign-in from the leaderboard makes the players of the user's Facebook friends the friends.</summary>
	[Fact]
	public void FacebookLoginFromTheLeaderboardBringsTheUsersFacebookFriendsAndRunsOfferToInviteThem()
	{
		try
		{
			using (GameHarness game = Online.Start(null))
			{
				// Sets the fake friend list before any login: only fb-ann is a friend, so Ann must
				// appear after login and Dan must not.
				FB.FriendIds = new[] { "fb-ann" };
				game.Tap("Ranking");
				Assert.True(game.RunUntil(() => game.Shows("Log in to race your friends"), 5), Dump(game));
				Assert.False(game.Shows("Ann") || game.Shows("Dan"), Dump(game));
				game.Tap("Log in to race your friends");
				Assert.True(game.RunUntil(() => !game.Shows("Log in to race your friends") && game.Shows("Ann"), 5), Dump(game));
				Assert.Equal(FB.UserId, AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().GetUser().Id);
				Assert.True(game.Shows(FB.UserName.Trunc(13)) && !game.Shows("Dan"), Dump(game));
				game.Tap("[iconCarMenu]");
				game.Tap("Random");
				// Starts a run on a random car and allows up to 20 seconds for the race and its 0m
				// label to appear.
				Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && game.Shows("0m"), 20), Dump(game));
				RaceTests.DriveOutOfGas(RoadTripGameManager.Instance.CarController);
				Assert.True(game.RunUntil(() => RaceTests.EndRunShown(game), 15), Dump(game));
				// Invite friends on the end-run screen shares a fixed text through the Android
				// native share, read back from AndroidNative.LastSharedText.
				RaceTests.TapSettled(game, "Invite friends");
				Assert.Equal("Come race with me!", AndroidNative.LastSharedText);
			}
		}
		finally
		{
			FB.Logout();
		}
	}

	/// <summary>Two devices, one server: a friend's run on the other device comes with its replay's address, so the next run on that board races the friend's ghost.</summary>
	[Fact]
	public void ARunAfterAFriendsRunOnAnotherDeviceRacesTheFriendsGhost()
	{
		// Both starts pass the same --state file, so what the first device leaves on the server is
		// there for the second.
		string state = Online.NewStateFile();
		// Keeps the configured Facebook id so it can be restored between the starts and in
		// finally.
		string user = FB.UserId;
		try
		{
			using (GameHarness game = Online.Start(null, "--state", state))
			{
				FB.UserId = "fb-friend";
				game.Tap("Options");
				game.Tap("FACEBOOK");
				Assert.True(game.RunUntil(() => game.Shows("Like us"), 5), Dump(game));
				game.Tap("Garage");
				Online.PlayRandomCar(game);
				RaceTests.DriveOutOfGas(RoadTripGameManager.Instance.CarController);
				Assert.True(game.RunUntil(() => RaceTests.EndRunShown(game), 15), Dump(game));
				// The host is paused, and the test waits until the state file holds a roadtrip
				// leaderboard entry, so the second start has the friend's run to read.
				UnityEngine.Host.Pause(true);
				Assert.True(game.RunUntil(() => Online.Me(state)?["Local"]?["Leaderboards"]?["Entries"]?["roadtrip"] != null, 5));
			}
			FB.UserId = user;
			using (GameHarness game = Online.Start(null, "--state", state))
			{
				// The second device, signed in as the configured user, names fb-friend as its only
				// Facebook friend, and the remote friend list must then hold exactly one entry.
				FB.FriendIds = new[] { "fb-friend" };
				game.Tap("Options");
				game.Tap("FACEBOOK");
				Assert.True(game.RunUntil(() => Online.Remote.Friends.Count == 1, 5), Dump(game));
				game.Tap("Garage");
				Online.PlayRandomCar(game);
				// Exactly one ReplayPuppet in the scene shows that the run is racing the friend's
				// replay.
				Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ReplayPuppet>().Length == 1, 5), Dump(game));
			}
		}
		finally
		{
			FB.Logout();
			FB.UserId = user;
		}
	}

	/// <summary>A login with a Facebook account that is another player's links nothing: the next start offers both accounts.</summary>
	[Fact]
	public void AFacebookAccountOfAnotherPlayerIsOfferedAtTheNextStart()
	{
		string user = FB.UserId;
		try
		{
			FB.UserId = "fb-ann";
			using (GameHarness game = Online.Start(null))
			{
				// Records the session's own id before the Facebook tap. After login the identity
				// must keep that id and still have no FacebookId.
				string mine = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId();
				game.Tap("Options");
				game.Tap("FACEBOOK");
				Assert.True(game.RunUntil(() => game.Shows("Like us"), 5), Dump(game));
				Identity identity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
				Assert.True(identity.GetValnevexId() == mine && identity.FacebookId == null);
				// A half-second pause and resume of the host must lead to the Cloud save offer
				// within 30 seconds.
				UnityEngine.Host.Pause(true);
				game.Step(0.5f);
				UnityEngine.Host.Pause(false);
				Assert.True(game.RunUntil(() => game.Shows("Cloud save"), 30), Dump(game));
			}
		}
		finally
		{
			FB.Logout();
			FB.UserId = user;
		}
	}

	[Fact]
	public void SessionStartPurchaseAndRunResultsReachTheServer()
	{
		// A fresh state file, so only this test's analytics are counted.
		string state = Online.NewStateFile();
		try
		{
			using (GameHarness game = Online.Start(null, "--state", state))
			{
				// The device's resume at start comes after no pause: the next session logs no second start.
				UnityEngine.Host.Pause(false);
				App.Reboot();
				game.Step(1f);
				Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated(), 60), Dump(game));
				// Lets the $0.99 gold purchase go through the fake store as a paid purchase. It is
				// switched off again in finally.
				AppStore.TestPaidPurchases = true;
				game.Tap("Shop");
				game.Tap("Gold");
				game.Tap("$0.99");
				Assert.True(game.RunUntil(() => Amount(LootItemFactory.LOOT_GOLD) > 0 && game.Shows("Next"), 5), Dump(game));
				game.Step(0.3f);
				game.Tap("Next");
				game.Tap("Garage");
				Online.PlayRandomCar(game);
				Online.Crash();
				string[] expected = { "sessionActivity/sessionStart", "inAppPurchase/purchase", "gamePlay/endRunResults" };
				// Waits until each expected category/action pair is recorded and prints the
				// recorded list on failure. The next line then requires exactly one sessionStart
				// despite the reboot.
				Assert.True(game.RunUntil(() => expected.All(Events(state).Contains), 20), string.Join("\n", Events(state)));
				Assert.Single(Events(state), e => e == expected[0]);
			}
		}
		finally
		{
			AppStore.TestPaidPurchases = false;
		}
	}

	/// <summary>
	/// Reads the state file and maps each Analytics entry to category/action: an event with
	/// category gamePlay and action endRunResults becomes "gamePlay/endRunResults".
	/// </summary>
	private static string[] Events(string state)
	{
		return Online.State(state)["Analytics"].AsArray().Select(a => (string)a["Event"]["category"] + "/" + (string)a["Event"]["action"]).ToArray();
	}
}
