/// <summary>
/// Nine transition kinds, with none at 0 as the enum's default.
/// </summary>
public enum MetroAnimation {
    none,
    slideLeft,
    slideRight,
    slideDown,
    slideUp,
    berpDown,
    popup,
    fade,
    fadepop,
};
