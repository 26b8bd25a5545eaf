/*
 * Renders its camera into an offscreen texture of the requested size and hands the pixels to a
 * callback, or saves them as a PNG in persistent storage. SaveToTexture stores the callback and
 * starts a coroutine that waits for the end of the frame, renders, copies the pixels, calls back
 * and then destroys the texture. Callbacks must finish using the texture before they return.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraScreenshot : MonoBehaviour
{
    /// <summary>
    /// Only one callback is kept. A second request made before the first coroutine runs replaces
    /// it, so both captures report to the later callback.
    /// </summary>
    private Action<Texture2D> _onTextureSaved;

    private Camera _camera;

    private string _imageName = "prt_screen.png";

    #region Unity Cycle

    private void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    #endregion
    

    #region Public API
    public void SaveToFile(int width, int height, Action<string> onSaveToFileCompleted)
    {
        // Every call writes to the same fixed file name under persistentDataPath, so each save
        // replaces the last one.
        string imagePath = Application.persistentDataPath + "/" + _imageName;
        SaveToTexture(width, height,
            (Texture2D texture) =>
            {
                texture.SaveToPNG(imagePath, onSaveToFileCompleted);
            });
    }

    public void SaveToTexture(int width, int height, Action<Texture2D> saveToTextureCompleted)
    {
        _onTextureSaved = saveToTextureCompleted;
        // we should only read the screen after all rendering is complete
        StartCoroutine(ScreenshotCR(width, height));
    }
    #endregion

    #region Coroutines

    private IEnumerator ScreenshotCR(int width, int height)
    {
        yield return new WaitForEndOfFrame();

        // create a texture to pass to encoding
        RenderTexture rt = new RenderTexture(width, height, 16);
        // Pointing the camera at the render texture makes Render draw offscreen; it is set back to
        // null afterwards so the camera draws to the screen again.
        _camera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);
        screenShot.filterMode = FilterMode.Trilinear;
        screenShot.wrapMode = TextureWrapMode.Clamp;

        // render the camera into texture
        _camera.Render();

        // ReadPixels copies from the active render texture, so rt must be made active before the
        // copy.
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        _camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        screenShot.Apply();

        if (_onTextureSaved != null)
        {
            _onTextureSaved(screenShot);
        }

        Destroy(screenShot);
    }

    #endregion

}
