/*
 * Placeholder menu with a title and one fixed label; its back button does nothing.
 */
using UnityEngine;

public class MenuEmpty : MenuContent
{
    public static MenuEmpty Create()
    {
        GameObject gameObject = new GameObject("MenuEmpty");
        return gameObject.AddComponent<MenuEmpty>().Setup();
    }

    public override MetroWidget Navigation()
    {
        return Title("txt_navigationEmpty");
    }

    public override void OnBackButton()
    {
    }

    public MenuEmpty Setup()
    {
        Add(MetroLabel.Create("This space intentionally left blank"));
        return this;
    }
}
