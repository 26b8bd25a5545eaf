/*
 * Reward popup after a game-mode event: a title with the message, a leaderboard widget built from
 * the first score data of the config, then either a reward section or a plain claim button. The
 * MakeNextButton override adds GameEvents.OnEventRewardClaimed to the click of the button found
 * inside the widget that base.MakeNextButton builds.
 */
using System.Collections.Generic;

public class PopupEventReward : PopupReward
{
    private const int MAX_COL = 2;
    public PopupEventReward()
    {
    }

    public PopupEventReward Setup(GameModeEvent gme, GameModeConfig gmc, List<Reward> rewards, string message, System.Action onDismiss)
    {
        Setup(0.5f, 0.2f);

        MetroWidget title = CreateTitle("txt_popupEventRewardTitle", message);
        title.SetMass(1.5f);
        _content.Add(title);

        //Current Player Leaderboard and rewards
        WidgetLeaderboard widget = WidgetLeaderboard.Create(gme, Databases.GameModeDB.GetScoreDatas(gmc)[0], WidgetLeaderboardType.group, Direction.vertical, false);
        widget.SetMass(2.5f);
        _content.Add(widget);

        // With null or empty rewards, only the claim button is added.
        if (rewards != null && rewards.Count > 0)
        {
            AddRewardSection(rewards, onDismiss, 4, "txt_popupRewardClaim");
        }
        else
        {
            _content.Add(MakeNextButton("txt_popupRewardClaim", onDismiss));
        }

        return this;
    }

    protected override MetroWidget MakeNextButton(string caption, System.Action onDismiss)
    {
        MetroWidget nextButton = base.MakeNextButton(caption, onDismiss);
        // The base result is searched for a child button. If none is found, the event is not
        // hooked.
        MetroButton button = nextButton.GetComponentInChildren<MetroButton>();
        if (button != null)
        {
            button.OnButtonClicked += GameEvents.OnEventRewardClaimed;
        }
        return nextButton;
    }
}
