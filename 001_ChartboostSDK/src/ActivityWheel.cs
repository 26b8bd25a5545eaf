/// <summary>
/// Busy indicator shown while the game loads; each Show is matched by a Hide.
/// </summary>
public static class ActivityWheel
{
    private static int _count;

    public static bool IsVisible
    {
        get { return _count > 0; }
    }

    public static void Show()
    {
        _count++;
    }

    public static void Hide()
    {
        if (_count > 0)
        {
            _count--;
        }
    }
}
