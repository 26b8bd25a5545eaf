using System.Collections;

/// <summary>
/// One scene set-up that LoadingManager runs: Unload of the previous one, Load, then PostLoad once the level is in.
/// </summary>
public abstract class LoadConfig
{
    public virtual IEnumerator Load()
    {
        yield break;
    }

    public virtual IEnumerator PostLoad()
    {
        yield break;
    }

    public virtual IEnumerator Unload()
    {
        yield break;
    }
}
