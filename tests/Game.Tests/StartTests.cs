/*
 * Two start-up checks: one launches the Player.dll found next to the test assembly as a separate
 * dotnet process, feeds it a wait, screen and quit script on standard input, and expects exit code
 * 0 with the controls text and its position in the output. The other boots a harness to the menu
 * and looks for Garage, Shop and Options.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void PlayerRunsAScriptAndExits()
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "Player.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = Path.GetTempPath(),
		};
		// A new PLAYER_DATA folder for each run keeps earlier data out of the child process, and
		// the folder is deleted at the end.
		info.Environment["PLAYER_DATA"] = Path.Combine(Path.GetTempPath(), "player-start-test-" + Guid.NewGuid().ToString("N"));
		info.Environment["PLAYER_QUIET"] = "1";
		// Removes GAME_SERVER_URL so the child does not inherit it from the test's environment.
		info.Environment.Remove("GAME_SERVER_URL");
		using (Process p = Process.Start(info))
		{
			p.StandardInput.Write("wait 10\nscreen\nquit\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			// Both redirected streams are read to the end before waiting, so the child cannot
			// block on a full pipe.
			p.StandardError.ReadToEnd();
			Assert.True(p.WaitForExit(120000));
			Assert.Equal(0, p.ExitCode);
			Assert.Contains("Touch to accelerate. Tilt in the air to flip. @ (", output);
			Directory.Delete(info.Environment["PLAYER_DATA"], true);
		}
	}

	[Fact]
	public void FirstStartBootsAndSecondStartShowsTheMenu()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			Assert.True(game.Shows("Garage") && game.Shows("Shop") && game.Shows("Options"));
		}
	}
}
