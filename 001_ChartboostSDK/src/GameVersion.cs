/// <summary>
/// Static game code and version strings; FULL_VERSION appends one more dotted component.
/// </summary>
public class GameVersion
{
	public static string GAME = "prt";
	public static string VERSION = "1.8.2";
	public static string FULL_VERSION = VERSION + ".6";
}
