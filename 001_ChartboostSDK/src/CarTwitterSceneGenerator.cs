using System;
using UnityEngine;

/// <summary>
/// Stages a car in the sharing scene (its own camera, away from the menus) and renders it to a
/// texture of the set size.
/// </summary>
public class CarTwitterSceneGenerator : MonoBehaviour
{
	public CameraScreenshot cameraScreenshot;
	public Transform pivot;
	public int width = 1024;
	public int height = 512;

	public void CreateTwitterScene(CarProfile car, Action<Texture2D> onTextureCreated)
	{
		transform.position = new Vector3(-50f, 0f);
		MetroIcon carIcon = WidgetIconCar.Create(car, false, 1f);
		if (carIcon == null)
		{
			onTextureCreated(null);
			return;
		}
		carIcon.transform.SetParent(pivot, false);
		cameraScreenshot.SaveToTexture(width, height, onTextureCreated);
	}
}
