/*
 * Spawns a light-beam prefab, parents two tall gradient quads under it on start, and keeps
 * scrolling the back quad's texture offset while its material exists.
 */
using System.Collections;
using UnityEngine;

public class LightBeam : MonoBehaviour 
{
	public Material _backMat;
	public Material _overlayMat;
	
	public static LightBeam Create(Vector3 pos)
	{
		// Returns null if the Game/LightBeam prefab can't be loaded or instantiated.
		var prefab = Resources.Load<GameObject>("Game/LightBeam");
		if (prefab != null)
		{
			var go = Instantiate(prefab, pos, Quaternion.identity);
			if (go != null)
				return go.GetComponent<LightBeam>();
		}

		return null;
	}

	private void Start()
	{
		var trans = transform;

		var width = 15f;
		var height = 2000f;
		var back = Quad.Create(_backMat, new Color());
		back.SetLeftRightGradient(Color.white, new Color(1f, 1f, 1f, 0f));
		var backTrans = back.transform;
		backTrans.parent = trans;
		backTrans.localScale = new Vector3(width, height, 1f);
		// Offsetting by half the width puts the quad's left edge at the beam origin; the overlay's
		// z of 5.99 keeps it off the back quad's depth.
		backTrans.localPosition = new Vector3(width * 0.5f, 0f, 6f);
		var overlay = Quad.Create(_overlayMat, new Color());
		overlay.SetLeftRightGradient(Color.white, new Color(1f, 1f, 1f, 0f));
		var overlayTrans = overlay.transform;
		overlayTrans.parent = trans;
		overlayTrans.localScale = new Vector3(width, height, 1f);
		overlayTrans.localPosition = new Vector3(width * 0.5f, 0f, 5.99f);

		StartCoroutine(AnimateMatOffsetCR(back.Renderer.material));
	}

	private IEnumerator AnimateMatOffsetCR(Material mat)
	{
		var from = new Vector3(1f, 0f);
		var to = new Vector2(0f, 0f);
		// Each pass moves the offset's x from 1 to 0 over a two-second Duration, then restarts.
		while (mat != null)
		{
			var delay = new Duration(2f);
			while (!delay.IsDone() && mat != null)
			{
				mat.mainTextureOffset = Vector2.Lerp(from, to, delay.Value01());
				yield return null;
			}
		}
	}
}
