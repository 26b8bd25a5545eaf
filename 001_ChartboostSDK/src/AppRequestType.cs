/// <summary>
/// Represents the known Request Types for App to App communication
/// Each type contain the data to process the request
/// New types need new built
/// </summary>
public enum AppRequestType
{
    /// <summary>
    /// Values start at zero in declared order, so reordering changes each member's number.
    /// </summary>
    appRequestInvite,
    appRequestDeleteFriendRequest,
    appRequestClaim,
    appRequestChallenge,
}
