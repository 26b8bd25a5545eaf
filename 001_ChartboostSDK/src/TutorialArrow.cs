/*
 * Spawns a bobbing, slightly tilted arrow from a prefab and attaches it at a local position under
 * a given parent.
 */
using UnityEngine;
using System.Collections;

public class TutorialArrow : MonoBehaviour
{
	public static TutorialArrow Create( Transform parent, Vector3 localPos ) {
		GameObject prefab = Resources.Load<GameObject>(TutorialSpriteID.ICONTUTORIALARROW);
		GameObject go = Object.Instantiate( prefab );
		TutorialArrow ta = go.GetComponent<TutorialArrow>();
		
		// If the prefab lacks this component, the instance stays at the scene root and null is
		// returned.
		if( ta != null ) ta.Setup( parent, localPos );
		return ta;
	}
	
	void OnDestroy() {
		foreach( Renderer r in GetComponentsInChildren<Renderer>() ) {
			Destroy( r );
		}
	}
	
	void Setup( Transform parent, Vector3 localPos ) {
		transform.parent = parent;
		transform.localPosition = localPos;
		transform.eulerAngles = new Vector3( 0f, 0f, -10f );
		StartCoroutine( PointCR() );
	}
	
	public void SetLayer( int layer ) {
		gameObject.layer = layer;
		foreach( Renderer r in GetComponentsInChildren<Renderer>() ) {
			r.gameObject.layer = layer;
		}
	}
	
	IEnumerator PointCR() {
		Transform t = transform;
		Vector3 basePos = t.localPosition;
		while( true ) {
			float f = 0.25f;
			// y runs from 0 to 0.5, so the arrow dips from 0 to 0.125 units below its set
			// position, about every 2.1 s.
			float y = f + f*Mathf.Sin( 3f * Time.time );
			t.localPosition = basePos - Vector3.up*(y*f);
			yield return null;
		}
	}
}
