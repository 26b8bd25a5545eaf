/*
 * Counts runs in PlayerPrefs and, on every RATE_GAME_FREQUENCY-th run, shows a yes/no rating
 * popup. This continues until the stored rated version reaches RATE_GAME_VERSION, so raising that
 * key value brings the prompts back.
 */
using UnityEngine;

/// <summary>
/// Asks for a rating every RATE_GAME_FREQUENCY runs until the player has rated this
/// RATE_GAME_VERSION; rating opens the game's store page.
/// </summary>
public class RateGameManager : AutoSingleton<RateGameManager>
{
    private const string RateUrl = "http://store.valnevex.example/rate";
    private const string RunsKey = "RateGameRuns";
    private const string RatedVersionKey = "RateGameRatedVersion";

    public void RateGame()
    {
        // The rated version is saved before the page opens, so the prompt stops whatever happens
        // afterwards.
        PlayerPrefs.SetInt(RatedVersionKey, Databases.KeyValueDB.Get(KeyValues.RATE_GAME_VERSION, 1));
        PlayerPrefs.Save();
        Application.OpenURL(RateUrl);
    }

    public void TryRateGame()
    {
        // If the player has already rated this version, there is no prompt and the run is not
        // counted.
        if (PlayerPrefs.GetInt(RatedVersionKey, 0) >= Databases.KeyValueDB.Get(KeyValues.RATE_GAME_VERSION, 1))
        {
            return;
        }
        int runs = PlayerPrefs.GetInt(RunsKey, 0) + 1;
        PlayerPrefs.SetInt(RunsKey, runs);
        PlayerPrefs.Save();
        // Mathf.Max keeps a zero frequency from dividing by zero. With a frequency of 5, runs 5,
        // 10 and 15 prompt.
        if (runs % Mathf.Max(1, Databases.KeyValueDB.Get(KeyValues.RATE_GAME_FREQUENCY, 5)) != 0)
        {
            return;
        }
        MetroPopupAlert popup = MetroMenuPage.Create<MetroPopupAlert>().Setup("txt_rateTheGame", "txt_rateTheGameMsg", "txt_yes", "txt_no");
        popup.OnActionButton1Clicked += () =>
        {
            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
            RateGame();
        };
        popup.OnActionButton2Clicked += () => AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
    }
}
