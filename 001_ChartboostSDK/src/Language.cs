/// <summary>
/// Two display languages: english at 0 and french at 1.
/// </summary>
public enum Language {
    english,
    french
};
