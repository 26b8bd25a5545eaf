/// <summary>
/// Sprite animation playback mode: once at 0, the default, or loop at 1.
/// </summary>
public enum MetroSpriteAnimationMode
{
    once,
    loop
}
