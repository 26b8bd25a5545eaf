/// <summary>
/// A popup page that holds only the popup close button and an empty vertical layout. Create
/// attaches the component and runs Setup in one step.
/// </summary>
public class MenuSceneSelector : MetroPopupPage
{
    public MenuSceneSelector() {}

    public static MenuSceneSelector Create()
    {
        UnityEngine.GameObject go = new UnityEngine.GameObject("MenuSceneSelector");
        return go.AddComponent<MenuSceneSelector>().Setup();
    }

    private MenuSceneSelector Setup()
    {
        // Setup close button.
        AddPopupCloseButton();
        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        return this;
    }
}
