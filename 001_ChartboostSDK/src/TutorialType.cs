/// <summary>
/// Tutorial kinds, controls at 0 through online at 14, with invalid last at 15.
/// </summary>
public enum TutorialType
{
    controls,
    game,
    crash,
    shop,
    garage,
    fusion,
    repair,
    sell,
    sellSequence,
    toolbox,
    paintbucket,
    showroom,
    events,
    missions,
    online,

    invalid,
};
