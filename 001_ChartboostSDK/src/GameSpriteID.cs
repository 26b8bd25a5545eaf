/// <summary>
/// Holds sprite identifier strings as public static fields so callers can refer to sprites by name;
/// the fields are not readonly, so any code can reassign them at runtime.
/// </summary>
public class GameSpriteID {
	public static string ENDFRAME1 = "endFrame1";
	public static string ENDFRAME2 = "endFrame2";
	public static string ENDGAMEHEADER = "endGameHeader";
	public static string FLAGS = "flags";
	public static string GHOSTARROW = "ghostArrow";
	public static string ICONBOOST = "iconBoost";
	public static string ICONMEGABOOST = "iconMegaBoost";
	public static string ICONPAUSE = "iconPause";
	public static string TEXTLEVELUPEN = "textLevelUpEN";
	public static string LISTHEADER = "listHeader";
	public static string NEWRECORDEN = "newRecord_EN";
	public static string NEWRECORDFR = "newRecord_FR";
}
