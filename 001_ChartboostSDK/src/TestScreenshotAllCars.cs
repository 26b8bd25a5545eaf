/*
 * Test behaviour that saves a picture of the car info widget for every car in the inventory. Start
 * launches a coroutine that waits two seconds. Then, for each car, it lays the widget over the
 * full screen, requests a screenshot named after the body ID, waits a tenth of a second and
 * destroys the widget.
 */
using UnityEngine;
using System.Collections;

public class TestScreenshotAllCars : MonoBehaviour 
{
	private CameraGUI _camera;
	private string basePath = "/tmp/";
	
	//---------------------------------------------------------------------
	// Properties
	//---------------------------------------------------------------------
	protected CameraGUI Camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = PrefabSingleton<CameraGUI>.Instance;
			}
			return _camera;            
		}
	}

	protected Rect ViewRect()
	{
	    // The rectangle is centred on the origin: it starts half a screen left and down and spans
	    // the whole screen.
	    Rect rect = new Rect(
	        -Camera.HalfScreenWidth,
	        -Camera.HalfScreenHeight,
	        Camera.ScreenWidth,
	        Camera.ScreenHeight);
	    return rect;
	}
	
	private string GetPath(CarProfile car	)
	{
		return basePath + "/" + car.GetBodyConfig().BodyID + ".png";
	}
	
	void Start()
	{
		StartCoroutine(TakeScreenshotsCR());
	}
	
	private IEnumerator TakeScreenshotsCR()
	{
		CarManager cm = AutoSingleton<CarManager>.Instance;
		var cars = cm.GetCarInventory();
		yield return new WaitForSeconds(2);
		foreach (var c in cars)
		{
			WidgetCarInfo content = WidgetCarInfo.Create(c, false);
            content.Layout(this.ViewRect());
			Application.CaptureScreenshot(GetPath(c));
			yield return new WaitForSeconds(0.1f);
			content.Destroy();
		}
	}
}
