using System;

/// <summary>
/// As a struct, it is copied whenever it is assigned or passed by value.
/// </summary>
public struct OnlineStatusChangeEvent
{
    // Online status
    public bool IsOnline;

    // Flag to indicate if this tansition was done following and offline period
    public bool WasOffline;

    // Time delta with the backend, NOTE: Warning, this is client time, so if the user alters it we cannot rely on this value!
    public TimeSpan BackendTimeDelta;
}

/// <summary>
/// Values are implicit from zero, so inserting an operation renumbers the later ones.
/// </summary>
public enum SyncOpType
{
    updateFriendIds,
    registerToGameModeEvent,
    updateGameModeEventScore,
    consumePendingEventReward,
    consumeMailAction,
    deleteMail,
    enableNotifications,
    readMail,
}
