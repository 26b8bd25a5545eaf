/// <summary>
/// Sound choice when a page pops: none at 0 or pause at 1.
/// </summary>
public enum PagePoppedSound
{
    none,
    pause,
}
