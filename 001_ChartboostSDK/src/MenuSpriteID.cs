/// <summary>
/// Maps constant-style names to the sprite name strings used by menu code, grouped loosely by kind:
/// avatar, bars, crates, icons, and a few headers and tutorial images. Every field is public static
/// but neither readonly nor const, so any code can reassign one at runtime and every later reader
/// sees the new string. Lookups by these strings depend on exact spelling and casing, so the value,
/// not the field name, is what must match the sprite. Most values are the field name in camel case,
/// but several differ and should be searched by value.
/// </summary>
public class MenuSpriteID
{
    /// <summary>
    /// Names are all upper case without separators, while the values use camel case, e.g.
    /// AVATARFACE1 is "avatarFace1".
    /// </summary>
    public static string AVATARFACE1                 = "avatarFace1";
    public static string AVATARFRAME                 = "avatarFrame";
    public static string BADGERED                    = "badgeRed";
    public static string BARGREEN                    = "barGreen";
    public static string BARYELLOW                   = "barYellow";
    public static string CARSHADOW                   = "carShadow";
    /// <summary>
    /// Crate sprites follow one rule, "crate" plus a capitalised kind, e.g. CRATEWOOD is
    /// "crateWood".
    /// </summary>
    public static string CRATEBRONZE                 = "crateBronze";
    public static string CRATEDIAMOND                = "crateDiamond";
    public static string CRATEDRAG                   = "crateDrag";
    public static string CRATEGOLD                   = "crateGold";
    public static string CRATEMUSCLE                 = "crateMuscle";
    public static string CRATENOVELTY                = "crateNovelty";
    public static string CRATEPRESTIGE               = "cratePrestige";
    public static string CRATERACING                 = "crateRacing";
    public static string CRATESILVER                 = "crateSilver";
    public static string CRATESTREET                 = "crateStreet";
    public static string CRATETRUCK                  = "crateTruck";
    public static string CRATEWOOD                   = "crateWood";
    public static string ICONADD                     = "iconAdd";
    public static string ICONADDCARS                 = "iconAddCars";
    public static string ICONARROWDOWN               = "iconArrowDown";
    public static string ICONARROWUP                 = "iconArrowUp";
    /// <summary>
    /// The two check box states are separate sprites rather than one sprite with an overlay.
    /// </summary>
    public static string ICONCHECKBOXEMPTY           = "iconCheckBoxEmpty";
    public static string ICONCHECKBOXGREENCHECKMARK  = "iconCheckBoxGreenCheckmark";
    public static string ICONBACKARROW               = "iconBackArrow";
    public static string ICONCARFORSALE              = "iconCarForSale";
    public static string ICONCARMENU                 = "iconCarMenu";
    public static string ICONCLOSE                   = "iconClose";
    /// <summary>
    /// The value is spelled "iconCLoud" with a capital L, and the lookup needs that exact casing.
    /// </summary>
    public static string ICONCLOUD                   = "iconCLoud";
    public static string ICONCREDITS                 = "iconCredits";
    public static string ICONEMPTY                   = "iconEmpty";
    public static string ICONEMPTYSLOT               = "iconEmptySlot";
    public static string ICONENGLISH                 = "iconEnglish";
    public static string ICONEVENTS                  = "iconEvents";
    public static string ICONFACEBOOK                = "iconFacebook";
    public static string ICONFAVORITE                = "iconFavorite";
    public static string ICONFREECRATE               = "iconFreeCrate";
    /// <summary>
    /// The value is "iconFreeStuffSponsored", which is longer than the field name suggests.
    /// </summary>
    public static string ICONFREESTUFF               = "iconFreeStuffSponsored";
    public static string ICONFRENCH                  = "iconFrench";
    
    public static string ICONFUSE                    = "iconFuse";
    public static string ICONGAMECENTER              = "iconGameCenter";
    /// <summary>
    /// Toggle icons come in pairs, where the off variant is the base value plus "Off", e.g.
    /// "iconGhosts" and "iconGhostsOff".
    /// </summary>
    public static string ICONGHOSTS                  = "iconGhosts";
    public static string ICONGHOSTSOFF               = "iconGhostsOff";
    public static string ICONGOOGLEPLAY              = "iconGooglePlay";
    public static string ICONINUSE                   = "iconInUse";
    public static string ICONLEADCAR                 = "iconLeadCar";

    public static string ICONLOCK                    = "iconLock";
    public static string ICONMAIL                    = "iconMail";
    public static string ICONMAILEMPTY               = "iconMailEmpty";

    public static string ICONMISSIONS                = "iconMissions";
    public static string ICONMOREGAMES               = "iconMoreGames";
    /// <summary>
    /// Same on/off pairing rule as the ghost icons: "iconMusic" and "iconMusicOff".
    /// </summary>
    public static string ICONMUSIC                   = "iconMusic";
    public static string ICONMUSICOFF                = "iconMusicOff";
    public static string ICONNEWRACE                 = "iconNewRace";
    public static string ICONNEXT                    = "iconNext";
    public static string ICONNOTIFICATIONS           = "iconNotifications";
    /// <summary>
    /// Same pairing rule: "iconNotifications" and "iconNotificationsOff".
    /// </summary>
    public static string ICONNOTIFICATIONSOFF        = "iconNotificationsOff";
    public static string ICONOPTIONS                 = "iconOptions";
    public static string ICONRATETHIS                = "iconRateThis";
    public static string ICONREMOVE                  = "iconRemove";
    public static string ICONREPAIR                  = "iconRepair";
    public static string ICONRESTORE                 = "iconRestore";
    public static string ICONSCENESELECT             = "iconSceneSelect";
    public static string ICONSELL                    = "iconSell";
    public static string ICONSETTINGS                = "iconSettings";
    public static string ICONSHOPMODS                = "iconShopMods";
    public static string ICONSHOPPAINTS              = "iconShopPaints";
    /// <summary>
    /// The value is "iconShopGasSponsored", which does not follow from the field name, so a search
    /// for "Video" will not find the sprite.
    /// </summary>
    public static string ICONSHOPVIDEO               = "iconShopGasSponsored";
    public static string ICONSOUND                   = "iconSound";
    /// <summary>
    /// Same pairing rule: "iconSound" and "iconSoundOff".
    /// </summary>
    public static string ICONSOUNDOFF                = "iconSoundOff";
    public static string ICONSTARTAG                 = "iconStarTag";
    public static string ICONSTARTAGSTAR             = "iconStarTagStar";
    public static string ICONSTORE                   = "iconStore";
    public static string ICONSUPPORT                 = "iconSupport";
    public static string ICONTIMER                   = "iconTimer";
    public static string ICONTUTORIAL                = "iconTutorial";
    public static string ICONTWITTER                 = "iconTwitter";
    public static string ICONUNKNOWN                 = "iconUnknown"; 
    public static string ICONZOOM                    = "iconZoom";
    public static string MENUHEADER                  = "menuHeader";
    public static string METERGAS                    = "meterGas";
    public static string MOREGAMESBUTTON             = "moreGamesButton";
    /// <summary>
    /// These two tutorial images live here, not in TutorialSpriteID, so code that needs them reads
    /// this class.
    /// </summary>
    public static string TUTORIALFLIP                = "tutorialFlip";
    public static string TUTORIALSLAM                = "tutorialSlam";
    
}
