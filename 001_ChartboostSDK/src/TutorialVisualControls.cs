/*
 * Loops a controls demo: with the finger down, the car makes one full turn in a second, then with
 * the finger lifted it wobbles back to level over 1.5 s.
 */
using UnityEngine;
using System.Collections;

public class TutorialVisualControls : TutorialVisual
{
	public Transform _car;
	public GameObject _fingerUp;
	public GameObject _fingerDown;
	
	public override string GetTitle() {
		return "txt_tutorialStepControlsTitle";
	}
	public override string GetDescription() {
		return "txt_tutorialStepControlsDescription";
	}
	
	protected override IEnumerator AnimCR() {
		yield return null;
		
		while( true ) {
			// One full rotation
			_fingerUp.SetActive(false);
			_fingerDown.SetActive(true);

			Duration delay = new Duration( 1f );
			while( !delay.IsDone() && _isAnimating ) {
				float rot = Mathfx.Lerp( 0f, 360f, delay.Value01() );
				_car.rotation = Quaternion.Euler( new Vector3( 0f, 0f, rot ) );
				yield return null;
			}	
			
			// Shake at the end from the momentum
			_fingerUp.SetActive(true);
			_fingerDown.SetActive(false);
			
			delay = new Duration( 1.5f );
			while( !delay.IsDone() && _isAnimating ) {
				// Amplitude falls from 50° to 0 while sin(7v) swings about once; at v = 0.5, rot ≈
				// 25·sin 3.5 ≈ -8.8°, and at v = 1 it is 0.
				float rot = (50f*(1f-delay.Value01()))*Mathf.Sin( 7f*delay.Value01() );
				_car.rotation = Quaternion.Euler( new Vector3( 0f, 0f, rot ) );
				yield return null;
			}
			
			yield return null;
		}
	}
}
