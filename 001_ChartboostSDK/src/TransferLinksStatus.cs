/// <summary>
/// Three link transfer states: unknown at 0, done, and error at 2.
/// </summary>
public enum TransferLinksStatus{
    unknown,
    done,
    error
};
