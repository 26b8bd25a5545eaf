/*
 * Adds a rule to the generic data sync manager for skipping the pre-step of listed operation
 * types.
 */
using UnityEngine;

public abstract class GameSyncManager<T, N> : DataSyncManager<T, N>
    where T : MonoBehaviour
    where N : DataNode<N>, new()
{
    public GameSyncManager (string preferenceName, string dataPath) : base(preferenceName, dataPath)
    {
    }

    protected override bool SkipPreOp(string opType)
    {
        // The disabled list is a JSON array in the key-value store, and the default "[]" skips
        // nothing.
        var arrayList = MiniJsonExtensions.arrayListFromJson(Databases.KeyValueDB.Get<string>(KeyValues.DISABLED_PREOP, "[]"));
        return arrayList.Contains(opType);
    }
}
