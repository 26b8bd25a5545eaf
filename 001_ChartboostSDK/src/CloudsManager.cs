/*
 * On start, sets the game camera's background to a fixed blue, then runs the base start logic.
 */
using UnityEngine;

public class CloudsManager : AutoSingleton<CloudsManager> {
    protected override void OnStart() {
        CameraGame cameraGame = PrefabSingleton<CameraGame>.Instance;
        cameraGame.camera.backgroundColor = new Color(0.1f, 0.4f, 0.7f);
        base.OnStart();
    }
}
