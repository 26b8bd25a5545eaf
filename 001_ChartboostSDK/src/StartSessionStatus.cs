/// <summary>
/// Session start outcomes with unknown at 0; StartSessionStatusEnum uses explicit codes OK 0 and
/// MULTIPLE_IDENTITIES 1.
/// </summary>
public enum StartSessionStatus {
    unknown,
    ok,
    profileConflict,
    multipleIdentity,
    error
};

public enum StartSessionStatusEnum
{
    OK = 0,
    MULTIPLE_IDENTITIES = 1
};
