/*
 * Shows a title followed by reward widgets in a grid of at most two columns, with a lone odd
 * reward placed beneath the grid. When the rewards include containers, an instructions label
 * stands in for the next button until every container has reported being opened, and then the
 * button replaces it. Subclasses can override CreateTitle and MakeNextButton to change the header
 * and the button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupReward : PopupBase {
    // Const
    // -----------------------------
    private const int MAX_COL = 2;

    public PopupReward() {

    }

    public PopupReward Setup(string titleStr, string subtitleStr, List<Reward> rewards, Action onDismiss) {
        Setup(0.5f, 0.2f);

        MetroWidget titleWidget = CreateTitle(titleStr, subtitleStr);
        titleWidget.SetMass(1.5f);

        _content.Add(titleWidget);

        if (rewards != null && rewards.Count > 0) {
            AddRewardSection(rewards, onDismiss, 4, "txt_popupRewardNext");
        } else {
            // With no rewards, only the next button is shown.
            _content.Add(MakeNextButton("txt_popupRewardNext", onDismiss));
        }

        return this;
    }

    protected void AddRewardSection(List<Reward> rewards, Action onDismiss, float mass, string btnCaption) {
        int rewardCount = rewards.Count;
        // Each reward whose container type is not none must report back before the next button
        // appears.
        int containerCount = rewards.FindAll(r => r.ContainerType != ContainerType.none).Count;

        int numCol = Mathf.Min(MAX_COL, rewardCount);
        // For five rewards this gives 2 columns and 3 rows; hasOdd then trims the grid to 2 by 2
        // and the fifth widget goes below it.
        int numRow = Mathf.CeilToInt(rewardCount / (float)MAX_COL);

        MetroWidget instructions = null;

        const float ROW_MARGIN = 0.125f;
        const float COL_MARGIN = 0.15f;
        bool hasOdd = rewardCount > 1 && rewardCount % 2 == 1;

        MetroLayout cont = MetroLayout.Create(Direction.vertical);
        cont.SetMass(mass);
        _content.Add(cont);

        MetroGrid grid = MetroGrid.Create(numCol, numRow - (hasOdd ? 1 : 0));
        grid.SetMass(numRow - (hasOdd ? 1 : 0));
        grid.SetPadding(0.2f);
        cont.Add(grid);

        int brokenContainers = 0;
        // Counts container callbacks; instructions is assigned after this lambda is created, which
        // works because the lambda reads it only when a container reports.
        Action onReward = () => {
            brokenContainers++;
            if (brokenContainers == containerCount) {
                _content.Replace(instructions, MakeNextButton(btnCaption, onDismiss));
                instructions.Destroy();
                _content.Reflow();
            }
        };

        // Shuffles the caller's list in place, so which reward ends up alone below the grid
        // varies.
        rewards.Shuffle();

        int index = 0;
        foreach (Reward reward in rewards) {
            index++;
            // With 3 rows and 2 columns the width is 1 - 0.375 - 0.3 = 0.325; the height starts
            // from 1 for car rewards instead of the button height.
            float widgetWidth = 1 - numRow * ROW_MARGIN - numCol * COL_MARGIN;
            float widgetHeight = (reward.ContainsCar() ? 1 : BTN_FIXED_HEIGHT) - numRow * ROW_MARGIN - numCol * COL_MARGIN;
            MetroWidget widget = RewardFactory.CreateWidget(reward, onReward, widgetWidth, widgetHeight);

            if (hasOdd && index == rewards.Count) {
                cont.Add(widget.SetPadding(0.2f));
            } else {
                grid.Add(widget);
            }
        }

        if (containerCount == 0) {
            // show continue now
            instructions = MakeNextButton(btnCaption, onDismiss);
        } else {
            // The format argument adds an s when there are two or more rewards.
            instructions = MetroLabel.Create(
                string.Format(StringWrapper.WrapString(StringLocalizationExtension.Localize("txt_popupRewardInstructions"), 38, " "), rewardCount < 2 ? string.Empty : "s")
            );
        }

        _content.Add(instructions);
    }

    protected virtual MetroWidget CreateTitle(string titleStr, string subtitleStr) {
        MetroLayout layout = MetroLayout.Create(Direction.vertical);
        MetroLabel label = MetroLabel.Create(MetroStyle.Title, titleStr);
        label.SetFixedSize(TITLE_FIXED_HEIGHT);
        layout.Add(label);
        string rewardSubtitle = StringWrapper.WrapString(StringLocalizationExtension.Localize(subtitleStr), 36, " ");
        label = MetroLabel.Create(rewardSubtitle);
        layout.Add(label);
        return layout;
    }

    protected virtual MetroWidget MakeNextButton(string caption, Action onDismiss) {
        MetroLayout cont = MetroLayout.Create(Direction.horizontal);

        cont.Add(MetroSpacer.Create());

        MetroButton btn = MetroButton.Create(
            new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig),
            caption);
        btn.SetMass(2);
        // A null onDismiss leaves the button with no click action.
        if (onDismiss != null) {
            btn.OnButtonClicked += () => onDismiss();
        }

        cont.Add(btn);

        cont.Add(MetroSpacer.Create());

        return cont;
    }

}
