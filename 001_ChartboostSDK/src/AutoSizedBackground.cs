/*
 * On Awake, creates a fully stretched background icon as a child of this object and lays it out to
 * cover the whole screen.
 */
using UnityEngine;

public class AutoSizedBackground : MonoBehaviour
{
	void Awake() {
		string imagePath = "Background/SplashScreen640x960";
		
		MetroIcon bg = MetroIcon.Create( imagePath, 1f );
		bg.SetStretched( MetroStretch.full );
		bg.transform.parent = transform;
		bg.Layout( new Rect( ViewRect() ) );
	}
	
 	protected Rect ViewRect()
	{
		// Starting at minus half the width and height centres the rect on the origin.
		Rect frame = new Rect(-PrefabSingleton<CameraGUI>.Instance.HalfScreenWidth,
                              -PrefabSingleton<CameraGUI>.Instance.HalfScreenHeight,
                              PrefabSingleton<CameraGUI>.Instance.ScreenWidth,
                              PrefabSingleton<CameraGUI>.Instance.ScreenHeight);
		
		return frame;	
	}
}
