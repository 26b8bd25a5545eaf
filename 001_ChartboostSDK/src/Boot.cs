using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start component of the Boot scene: runs the cold-boot loading flow.
/// </summary>
public class Boot : MonoBehaviour
{
    private void Start()
    {
        // A reboot starts a new session: the handler that saw the old one end (it alerts once per instance) goes.
        if (ConnectionErrorHandler.IsCreated())
        {
            DestroyImmediate(ConnectionErrorHandler.Instance.gameObject);
        }

        List<FlowState> flow = new List<FlowState>()
        {
            FlowState.start,
            FlowState.crashReport,
            FlowState.replayInit,
            FlowState.initCache,
            FlowState.socialInit,
            FlowState.loadDatabase,
            FlowState.facebookInit,
            FlowState.loadLocalGameState,
            FlowState.checkVersion,
            FlowState.backendInit,
            FlowState.iapInit,
            FlowState.gameInit,
            FlowState.loadMenu,
            FlowState.end,
        };

        LoadingFlow.Instance.StartFlow(flow, true, "ColdBoot");
    }
}
