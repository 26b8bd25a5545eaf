using UnityEngine;

/// <summary>
/// Full-screen fader kept across scenes: Create makes it opaque, FadeIn clears it, FadeOut darkens it.
/// </summary>
public class FadingManager : DontDestroyAutoSingleton<FadingManager>
{
    private const float FADE_TIME = 0.3f;

    private float _alpha;
    private float _target;

    public bool IsFading
    {
        get { return _alpha != _target; }
    }

    public void Create()
    {
        _alpha = 1f;
        _target = 1f;
    }

    public void FadeIn()
    {
        _target = 0f;
    }

    public void FadeOut()
    {
        _target = 1f;
    }

    private void Update()
    {
        _alpha = Mathf.MoveTowards(_alpha, _target, Time.unscaledDeltaTime / FADE_TIME);
    }
}
