/// <summary>
/// Two picture size options: small at 0 and big at 1.
/// </summary>
public enum PictureSize {
    small,
    big
};
