/*
 * End-of-run screen that counts up the distance, bucks and tokens one after another, then starts a
 * pachinko round for five random crate rewards. Setup only stores the values and the continuation.
 * OnStart builds the widgets and starts ShowtimeCR, which animates each counter and then hands
 * configs, rewards and a completion callback to PachinkoManager. Won rewards are redeemed into the
 * local profile and shown in a PopupReward, whose dismissal calls the stored continuation. Setup
 * must run before the page starts, because OnStart reads the stored fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewEndRun : MetroMenuPage
{
    private MetroLabel _distanceWidget;
    private MetroWidgetInventory _bucksWidget;
    private MetroWidgetInventory _tokensWidget;
    private int _distance;
    private int _numBucks;
    private int _numTokens;
    private Transform _scenePivot;
    /// <summary>
    /// Called only once the reward popup is dismissed, at the very end of the flow.
    /// </summary>
    private System.Action _continuation;

    public NewEndRun()
    {
    }

    public NewEndRun Setup(System.Action continuation, int distance, int bucks, int tokens)
    {
        _continuation = continuation;
        _distance = distance;
        _numBucks = bucks;
        _numTokens = tokens;
        return this;
    }

    protected override void OnStart()
    {
        AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        // The widgets start at zero and are kept in fields so ShowtimeCR can animate them.
        _distanceWidget = CreateDistanceWidget();
        main.Add(_distanceWidget);

        _bucksWidget = CreateWidgetInventory(LootItemFactory.LOOT_BUCK);
        main.Add(_bucksWidget);

        _tokensWidget = CreateWidgetInventory(LootItemFactory.LOOT_TOKEN);
        main.Add(_tokensWidget);
        
		StartCoroutine(ShowtimeCR());

        base.OnStart();
    }

    private MetroLabel CreateDistanceWidget()
    {
        MetroLabel labelValue = MetroLabel.Create("0");
        labelValue.SetFont(MenuSkin.FontVeryBig);
        labelValue.SetScale(2f);
        return labelValue;
    }

    private MetroWidgetInventory CreateWidgetInventory(string lootItemId)
    {
        return MetroWidgetInventory.Create(new LootItemAmount(lootItemId, 0), 1f,Direction.horizontal, MenuSkin.FontVeryBig, true,false);
    }

    /// <summary>
    /// Lerps from from to to over duration and rounds each frame, so for example 0 to 100 at
    /// fraction 0.5 shows 50. The final SetText guarantees the exact target even if the last
    /// frame's fraction stopped short of 1.
    /// </summary>
    private IEnumerator AnimateLabelCR(MetroLabel label, int from, int to, float duration)
    {
        Duration delay = new Duration(duration);
        while (delay.IsDone() == false)
        {
            label.SetText(Mathf.RoundToInt(Mathf.Lerp(from, to, delay.Value01())).ToString());
            yield return null;
        }
        label.SetText(to.ToString());
    }

    /// <summary>
    /// Same count-up as AnimateLabelCR, but it updates the inventory amount instead of label text.
    /// </summary>
    private IEnumerator AnimateInventoryCR(MetroWidgetInventory inv, int from, int to, float duration)
    {
        Duration delay = new Duration(duration);
        while (delay.IsDone() == false)
        {
            inv.UpdateAmount(Mathf.RoundToInt(Mathf.Lerp(from, to, delay.Value01())));
            yield return null;
        }
        inv.UpdateAmount(to);
    }

    /// <summary>
    /// Each yield return StartCoroutine waits for the previous step, so the order is 0.4 s
    /// distance, 0.1 s pause, 0.3 s bucks, 0.1 s pause, 0.3 s tokens, then another pause before the
    /// pachinko build.
    /// </summary>
    protected IEnumerator ShowtimeCR()
    {
        yield return StartCoroutine(AnimateLabelCR(_distanceWidget, 0, _distance, 0.4f));
        yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(AnimateInventoryCR(_bucksWidget, 0, _numBucks, 0.3f));
        yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(AnimateInventoryCR(_tokensWidget, 0, _numTokens, 0.3f));
        yield return new WaitForSeconds(0.1f);

        // Build pachinko stuff        
        int rewardCount = 5;
        List<PachinkoConfig> pachinkoConfigs = new List<PachinkoConfig>();
        List<Reward> rewards = new List<Reward>();

        for (int rewardNum = 0; rewardNum < rewardCount; rewardNum++)
        {
            PachinkoConfig config = Databases.PachinkoDB.Pick();
            pachinkoConfigs.Add(config);

            rewards.Add(RewardFactory.Create("randomCrate", false)[0]);
        }

        System.Action<List<Reward>> continuation = (wonRewards) =>
        {
            // The profile is fetched when the callback runs, not when the round starts.
            PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;

            RewardHelper.Redeem(wonRewards, profile);
            AutoSingleton<MetroMenuStack>.Instance.Push(
                MetroMenuPage.Create<PopupReward>().Setup("Title", "Description", wonRewards, () =>
                {
                    _continuation();
                }));
        };
        // The manager is set up with the GUI camera before Go is called.
        AutoSingleton<PachinkoManager>.Instance.Setup(PrefabSingleton<CameraGUI>.Instance.Camera);

        yield return new WaitForSeconds(0.1f);
        // The token count and the tokens widget's world position are passed along with the lists
        // and the callback.
        AutoSingleton<PachinkoManager>.Instance.Go(pachinkoConfigs, rewards, continuation, _numTokens, _tokensWidget.transform.position);
    }
}
