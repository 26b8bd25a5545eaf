/// <summary>
/// Five identity resolution states, with unknown at 0 as the default.
/// </summary>
public enum MultipleIdentitiesStatus {
    unknown,
    selectedCurrent,
    selectedDifferent,
    delete,
    error
};
