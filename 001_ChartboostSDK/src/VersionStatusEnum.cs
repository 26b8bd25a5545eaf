/// <summary>
/// Version check codes with explicit values: OK is 0, UPDATE_REQUIRED is 1.
/// </summary>
public enum VersionStatusEnum
{
    OK = 0,
    UPDATE_REQUIRED = 1
};
