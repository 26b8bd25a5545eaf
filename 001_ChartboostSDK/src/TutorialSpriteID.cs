/// <summary>
/// Holds the sprite name strings for tutorial screens as public static fields. They are not
/// readonly, so an assignment anywhere changes the value for every reader. The values follow the
/// field names in camel case, e.g. TUTORIALTOOLBOX is "tutorialToolBox".
/// </summary>
public class TutorialSpriteID
{
    /// <summary>
    /// The arrow sprites use the "icon" prefix; the rest use "tutorial".
    /// </summary>
    public static string ICONNEXTARROW               = "iconNextArrow";
    public static string ICONTUTORIALARROW           = "iconTutorialArrow";
    public static string TUTORIALCRASH               = "tutorialCrash";
    
    
    public static string TUTORIALSHOP                = "tutorialShop";
    public static string TUTORIALFUSION              = "tutorialFusion";
    public static string TUTORIALGARAGE              = "tutorialGarage";
    public static string TUTORIALREPAIR              = "tutorialRepair";
    public static string TUTORIALSELL                = "tutorialSell";
    public static string TUTORIALPAINTBUCKET         = "tutorialPaintBucket";
    public static string TUTORIALTOOLBOX             = "tutorialToolBox";
    public static string TUTORIALSHOWROOM            = "tutorialShowroom";
    public static string TUTORIALMISSIONS            = "tutorialMissions";
    public static string TUTORIALEVENTS              = "tutorialEvents";
}
