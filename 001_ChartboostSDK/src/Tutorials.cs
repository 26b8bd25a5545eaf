/*
 * Tutorial steps: MicroTutorial is a flip and slam hint that scales in, fades out and destroys
 * itself. The ITutorial classes each show one step and call the continuation they are given when
 * it is done, which lets a caller chain steps. GameTutorial starts the tutorial race with a car
 * from the setup rewards; CrashTutorial shows a popup and then opens the menu on the car shop and
 * the garage tutorial; ShopTutorial shows a popup, runs the tutorial shop operation and shows its
 * rewards. GetButton returns a replay button for the steps that offer one, and null for the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region MicroTutorial
public class MicroTutorial : PrefabSingleton<MicroTutorial>
{
    public TextMesh _flipText;
    public SpriteRenderer _flipIcon;
    public TextMesh _slamText;
    public SpriteRenderer _slamIcon;

    /// <summary>
    /// Has no body; the animation starts in OnAwake.
    /// </summary>
    public void Create()
    {
    }

    protected override void OnAwake()
    {
        _flipText.text = "txt_microTutorialFlip".Localize();
        _slamText.text = "txt_microTutorialSlam".Localize();

        // Staggered scale-in: flip icon at 0.5 s, its text at 0.6 s, slam icon at 0.7 s, its text
        // at 0.8 s, each taking 0.3 s, so all are full size by 1.1 s.
        StartCoroutine(BerpInCR(_flipIcon.transform, 0.5f, 0.3f));
        StartCoroutine(BerpInCR(_flipText.transform, 0.6f, 0.3f));
        StartCoroutine(BerpInCR(_slamIcon.transform, 0.7f, 0.3f));
        StartCoroutine(BerpInCR(_slamText.transform, 0.8f, 0.3f));

        // All four fade from 6 s to 7 s, and the object is destroyed at wait + duration = 7 s,
        // when the fades end.
        float wait = 6;
        float duration = 1;
        StartCoroutine(FadeOutIconCR(_flipIcon, wait, duration));
        StartCoroutine(FadeOutTextCR(_flipText, wait, duration));
        StartCoroutine(FadeOutIconCR(_slamIcon, wait, duration));
        StartCoroutine(FadeOutTextCR(_slamText, wait, duration));

        this.After(wait + duration, () =>
        {
            Destroy(gameObject);
        });

        base.OnAwake();
    }

    private IEnumerator BerpInCR(Transform t, float wait, float duration)
    {
        // Zero scale hides the element during the wait before it grows.
        t.localScale = Vector3.zero;

        yield return new WaitForSeconds(wait);

        var d = new Duration(duration);
        while (!d.IsDone())
        {
            t.localScale = Vector3.one * Mathfx.Berp(0, 1, d.Value01());
            yield return null;
        }

        // Set exactly to one because the last frame's fraction may stop short of 1.
        t.localScale = Vector3.one;
    }

    private IEnumerator FadeOutIconCR(SpriteRenderer s, float wait, float duration)
    {
        yield return new WaitForSeconds(wait);

        var d = new Duration(duration);
        var transparent = new Color(1, 1, 1, 0);

        while (!d.IsDone())
        {
            // Alpha goes from 1 to 0 over the duration; no final assignment follows the loop.
            s.color = Color.Lerp(Color.white, transparent, d.Value01());
            yield return null;
        }
    }

    private IEnumerator FadeOutTextCR(TextMesh t, float wait, float duration)
    {
        yield return new WaitForSeconds(wait);

        var d = new Duration(duration);
        var transparent = new Color(1, 1, 1, 0);

        while (!d.IsDone())
        {
            // Same fade as FadeOutIconCR, applied to a TextMesh color.
            t.color = Color.Lerp(Color.white, transparent, d.Value01());
            yield return null;
        }
    }
}
#endregion

#region Controls Tutorial
public class ControlsTutorial : ITutorial
{
    public ControlsTutorial()
    {
    }

    public void Show(Action continuation)
    {
        // The tutorial config load is started and continuation runs right away, without waiting
        // for the load.
        AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigTutorial());
        continuation();
    }

    public MetroButton GetButton()
    {
        var button = MetroButton.Create(new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium), "txt_menuTutorialsControls");
        // The replay button passes an empty continuation, so nothing follows the replayed step.
        button.OnButtonClicked += () =>
        {
            this.Show(() =>
            {
            });
        };
        return button;
    }
}
#endregion

#region Game Tutorial
public class GameTutorial : ITutorial
{
    public GameTutorial()
    {
    }

    public void Show(Action continuation)
    {
        Action<List<Reward>> onShopApplied = r =>
        {
            // Runs once GameOpExecutor.Init has applied its operation; the first reward's car is
            // used, or the repaired first car when there are no rewards.
            var car = (r != null && r.Count > 0) ? r[0].Car : AutoSingleton<CarManager>.Instance.GetRepairedFirstCar();
            // With no car the race is not started, yet continuation still runs.
            if (car != null)
            {
                var setup = Databases.GameModeDB;
                GameModeEvent gme = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GameModeEvents.GameModeEvent["tutorial"];
                var gmc = setup.GetTutorialConfig();

                // The setup is built from the tutorial game mode config: its conditions, its score
                // data and its leaderboard type.
                GameSetup gs = new GameSetup(gme, gmc.GameConditions, setup.GetScoreDatas(gmc), gmc.Visuals.LeaderboardType);

                gs.Car = car;
                gs.AllowExit = false;

                GameOpExecutor.PlayEvent(gs.GameModeEvent, gs);
            }

            // Runs right after PlayEvent returns, not when the race ends.
            continuation();
        };

        GameOpExecutor.Init(onShopApplied);
    }

    public MetroButton GetButton()
    {
        return null;
    }
}
#endregion

#region Crash Tutorial
public class CrashTutorial : ITutorial
{
    public CrashTutorial()
    {
    }

    public void Show(Action continuation)
    {
        // Runs when the crash popup closes: continuation first, then the menu loads with the car
        // shop in tutorial mode.
        Action onCloseTutorial = delegate
        {
            continuation();

            AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(() =>
            {
                MenuContainer.Instance.SetTutorialMode(true);

                MenuContainer.Instance.AddContent(
                        MenuShopProducts.Create("car", ()=>
                        {
                            // The garage tutorial follows the shop page's callback; the garage tab
                            // opens and tutorial mode ends whatever shown is.
                            AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(TutorialType.garage, shown =>
                            {
                                MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
                                MenuContainer.Instance.SetTutorialMode(false);
                            }, true);
                        }), WidgetTabsBar.Tabs.shop, true
                 );
            }));
        };

        TutorialManager.ShowTutorialPopup(
                    TutorialType.crash,
                    "txt_tutorialCrashTitle",
                    "txt_tutorialCrashMsg",
                    "txt_ok",
                    TutorialSpriteID.TUTORIALCRASH,
                    1f,
                    onCloseTutorial);
    }

    public MetroButton GetButton()
    {
        return null;
    }
}
#endregion

#region Shop Tutorial
public class ShopTutorial : ITutorial
{

	public ShopTutorial()
	{
	}

	public void Show(Action continuation)
	{
		Action onCloseTutorial = delegate
		{
            // Runs with the rewards of the tutorial shop operation; continuation waits for this.
            Action<List<Reward>> onShopApplied = r =>
            {
                // With no rewards no popup is shown and the tutorial continues at once.
                if (r != null && r.Count > 0)
                {
                    var p = MetroMenuPage.Create<PopupReward>()
                        .Setup(
                            "txt_tutorialShopRewardTitle",
                            "txt_tutorialShopRewardMsg",
                            r,
                            () =>
                            {
                                // The reward popup is popped before continuation, so the next step
                                // starts with it gone.
                                AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                                continuation();
                            });
                    AutoSingleton<MetroMenuStack>.Instance.Push(p, MetroAnimation.popup);
                }
                else
                {
                    continuation();
                }
            };

            GameOpExecutor.TutorialShop(onShopApplied);
        };

		TutorialManager.ShowTutorialPopup(
			TutorialType.shop,
			"txt_tutorialShopTitle",
			"txt_tutorialShopMsg",
			"txt_ok",
			TutorialSpriteID.TUTORIALSHOP,
			1f,
			onCloseTutorial);
	}

	public MetroButton GetButton()
	{
		var button = MetroButton.Create(new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium), "txt_menuTutorialsShop");
		// Replaying only shows the popup again; the shop operation does not run and no rewards are
		// given.
		button.OnButtonClicked += () =>
		{
            TutorialManager.ShowTutorialPopup(
                TutorialType.shop,
                "txt_tutorialShopTitle",
                "txt_tutorialShopMsg",
                "txt_ok",
                TutorialSpriteID.TUTORIALSHOP,
                1f,
                () =>
                {
                });
        };
		return button;
	}
}
#endregion

#region Garage Tutorial
public class GarageTutorial : ITutorial
{
	public GarageTutorial()
	{
	}

    public void Show(Action continuation)
	{
		// continuation is handed to the popup as its close callback, as onCloseTutorial is in
		// CrashTutorial.
		TutorialManager.ShowTutorialPopup(TutorialType.garage, "txt_tutorialGarageTitle", "txt_tutorialGarageMsg", "txt_ok", TutorialSpriteID.TUTORIALGARAGE, 1, continuation);
	}

	public MetroButton GetButton()
	{
		var button = MetroButton.Create(new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium), "txt_menuTutorialsGarage");
		button.OnButtonClicked += () =>
		{
			// Replay runs Show with an empty continuation.
			this.Show(() =>
			{
            });
		};
		return button;
	}
}
#endregion
