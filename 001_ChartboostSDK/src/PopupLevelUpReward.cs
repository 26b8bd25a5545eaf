/*
 * Swaps the reward popup's text title for an empty spacer holding a freshly instantiated level-up
 * animation, ignoring both title strings.
 */
using UnityEngine;

public class PopupLevelUpReward : PopupReward {
    protected override MetroWidget CreateTitle(string titleStr, string subtitleStr)
    {
        MetroSpacer layout = MetroSpacer.Create();
        GameObject go = Instantiate(Resources.Load("Animations/LevelUpAnimPrefab")) as GameObject;
        go.transform.parent = layout.transform;
        go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        return layout;
    }
}
