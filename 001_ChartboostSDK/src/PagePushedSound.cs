/// <summary>
/// Sound choice when a page is pushed, none at 0 as the default.
/// </summary>
public enum PagePushedSound
{
    none,
    error,
    fuse,
    levelup,
    pause,
}
