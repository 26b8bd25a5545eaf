/*
 * Renders a car icon to a fixed 256 by 256 texture. It parents the icon to the pivot, shifts it
 * vertically by its height, captures it through the CameraScreenshot and destroys the icon after
 * the texture is handed back.
 */
using UnityEngine;
using System;

public class CarThumbnailGenerator : MonoBehaviour
{
    public CameraScreenshot cameraScreenshot;
    public Transform pivot;

    private int _thumbnailWidth = 256;
    private int _thumbnailHeight = 256;

    void Awake()
    {
        transform.position = new Vector3(50, 0);
    }

    public void CreateCarThumbnail(CarProfile car, Action<Texture2D> textureSavedEvent)
    {
        MetroIcon carIcon = WidgetIconCar.Create(car, false, 0.2f);

        if (carIcon != null)
        {
            Bounds bounds = carIcon.GetBounds();
            carIcon.transform.parent = pivot;

            // Offset is derived from the icon's half-height: an extents.y of 0.1 gives -0.07, and
            // 0.5 gives 0.21.
            float y = -0.7f * (0.2f - bounds.extents.y);

            carIcon.transform.localPosition = new Vector3(0, y, 0);
            cameraScreenshot.SaveToTexture(_thumbnailWidth, _thumbnailHeight, (texture) =>
            {
                if (textureSavedEvent != null)
                    textureSavedEvent(texture);
                GameObject.Destroy(carIcon.gameObject);
            });
        }
        else
        {
            // Still reports back, with null, so a caller waiting on the callback can continue.
            if (textureSavedEvent != null)
                textureSavedEvent(null);
        }
    }
}
