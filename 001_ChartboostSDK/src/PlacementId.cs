/// <summary>
/// Seven named placements plus Undefined last, which takes value 7.
/// </summary>
public enum PlacementId
{
    BootPlacement,
    ResumePlacement,
    OfferwallPlacement,
    FreeCratesPlacement,
    NoGasPlacement,
    ShopPlacement,
    BootVideoPopupPlacement,
    Undefined
}
