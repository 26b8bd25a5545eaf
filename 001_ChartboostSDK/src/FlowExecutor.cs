/// <summary>
/// States are numbered in declared order, so inserting one renumbers every later state.
/// </summary>
public enum FlowState
{
    start,
    crashReport,
    replayInit,
    initCache,
    socialInit,
    loadDatabase,     // Reads the database values out
    loadDatabaseAndReboot,    // Reads the database values out (and restart the app after)
    facebookInit,
    loadLocalGameState,      // Reads static data and build the initial state
    checkVersion,
    backendInit, // Would also eventually contain sync on local data, etc ...
    iapInit,
    gameInit,
    loadMenu,
    connectionError,
    end
};

/// <summary>
/// waiting is zero, so a default result is waiting, not ok.
/// </summary>
public enum FlowStateResult {
    waiting,
    ok,
    rebootApp,
    connectivityError
};
