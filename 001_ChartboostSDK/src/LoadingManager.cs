using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a scene through a LoadConfig: fades out, unloads the previous config, loads, waits for the level, then post-loads.
/// A reboot drops the loads still under way.
/// </summary>
public class LoadingManager : DontDestroyAutoSingleton<LoadingManager>
{
    private LoadConfig _current;

    protected override void OnEnable()
    {
        SystemEvents.AppRebootEvent += StopAllCoroutines;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        SystemEvents.AppRebootEvent -= StopAllCoroutines;
        base.OnDisable();
    }

    public void Load(LoadConfig config)
    {
        StartCoroutine(LoadCoroutine(config));
    }

    private IEnumerator LoadCoroutine(LoadConfig config)
    {
        FadingManager fader = FadingManager.Instance;
        fader.FadeOut();
        while (fader.IsFading)
        {
            yield return null;
        }

        if (_current != null)
        {
            yield return StartCoroutine(_current.Unload());
        }
        _current = config;

        yield return StartCoroutine(config.Load());

        // The level is swapped at the end of the frame in which it was asked for.
        yield return null;

        yield return StartCoroutine(config.PostLoad());
    }
}
