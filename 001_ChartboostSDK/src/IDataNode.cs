using System;

public interface IDataNode
{
    /// <summary>
    /// Init receives the parent node, so the link to the hierarchy is set through this call.
    /// </summary>
    void Init(IDataNode parent);

    IDataNode GetParent();

    DataNodeTxn GetCurrentTxn();
    /// <summary>
    /// The context is typed as object, the same as in InvokeChangeListener.
    /// </summary>
    void ExecuteTxn(Action action, object txnContext);

    void PropagateChangeEvent();
    /// <summary>
    /// This overload takes a parent transaction; the other one takes none.
    /// </summary>
    void PropagateChangeEvent(DataNodeTxn parentTxn);
    void InvokeChangeListener(object txnContext);

    /// <summary>
    /// Apply the data to the instance
    /// NOTE: Not all fields might be loaded if the data was not included in the SELECT
    /// for the respective table. All applied fields will have boolean flag toward
    /// TRUE to indticate they are present, otherwise they will be FALSE.
    /// </summary>
    void ApplyJsonData(object data);

    /// <summary>
    /// Convert the instance data to its json representation.
    /// </summary>
    object ToJsonData();
}
