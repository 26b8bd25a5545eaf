/*
 * Plays a brief scale pop and a decaying wobble on this transform, then restores its scale and
 * rotation.
 */
using UnityEngine;
using System.Collections;

public class Shake : MonoBehaviour
{
	private bool _stopShake = false;
	private bool _shaking = false;
	
	public void DoShake()
	{
		// Ends any running shake; the new coroutine waits for that one to clear _shaking before it
		// starts.
		_stopShake = true;
		StartCoroutine( ShakeCR() );
	}
	
	private IEnumerator ShakeCR()
	{
		yield return null;
		while( _shaking ) yield return null;
		
		_shaking = true;
		_stopShake = false;
		
		Transform t = transform;
		
		Vector3 fromScale = t.localScale;
		float extra = 1.2f;
		
		RealtimeDuration delay = new RealtimeDuration( 0.2f );
		
		float angle = UnityEngine.Random.Range( -5f, 5f );
		// Pushes the magnitude into 7–12 degrees: a roll of -3 becomes -10.
		angle = angle + 7f*Mathf.Sign( angle );
		
		while( !delay.IsDone() && !_stopShake )
		{
			t.localScale = fromScale * Mathfx.Berp( extra, 1f, delay.Value01() );
			
			float decay = Mathf.InverseLerp( 1f, 0f, delay.Value01() );
			// Three full swings (6π) over the duration, fading linearly to zero by the end.
			t.localRotation = Quaternion.Euler( 0f, 0f, angle*Mathf.Cos( delay.Value01() * Mathf.PI * 6f )*decay );
			
			yield return null;
		}
		
		t.localScale = fromScale;
		t.localRotation = Quaternion.identity;
		_shaking = false;
		_stopShake = false;
	}
}
