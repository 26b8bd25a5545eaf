/// <summary>
/// Social platforms facebook, gameCenter, and googlePlay at 0 to 2, plus offline at 3.
/// </summary>
public enum SocialPlatformType
{
    facebook,
    gameCenter,
    googlePlay,
    offline,
}
