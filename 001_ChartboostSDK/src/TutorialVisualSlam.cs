/*
 * Loops a three-phase slam demo on _car: a jump arc with the finger pressing near its end, a fast
 * slam to _slamTarget with particles, then a level boost toward _boostTarget. Awake spawns both
 * particle systems under the car before base.Awake starts the loop, and each cycle resets the car
 * and finger to poses captured on the first frame.
 */
using UnityEngine;
using System.Collections;

public class TutorialVisualSlam : TutorialVisual
{
	public Transform _car;
	public Transform _jumpTarget;
	public Transform _slamTarget;
	public Transform _boostTarget;
	public Transform _slammingFXPrefab;
	public Transform _megaBoostFXPrefab;
	public GameObject _fingerUp;
	public GameObject _fingerDown;
	
	private ParticleSystem _slammingFX;
	private ParticleSystem _megaBoostFX;
	
	public override string GetTitle() {
		return "txt_tutorialStepSlamTitle";
	}
	
	public override string GetDescription() {
		return "txt_tutorialStepSlamDescription";
	}
	
	protected override IEnumerator AnimCR() {
		yield return null;
		
		// The start poses are read once, one frame in, and restored at the top of every cycle.
		Vector3 from = _car.localPosition;
		Vector3 fingerFrom = _fingerDown.transform.localPosition;
		while( true ) {
			_car.localPosition = from;
			_fingerDown.transform.localPosition = fingerFrom;
			_fingerUp.SetActive( true ); 
			_fingerDown.SetActive( false );
			
			// Jump
			Duration delay = new Duration( 0.75f );
			Vector3 target = _jumpTarget.localPosition;
			while( !delay.IsDone() && _isAnimating ) {
				float t = delay.Value01();
				
				float x = Mathf.Lerp( from.x, target.x, t );
				_car.localRotation = Quaternion.Euler( 0f, 0f, Mathf.Lerp( -20f, 5f, t ) );
				
				float g = -10f; // gravity
				float v0y = 7.5f;
				// t is the 0–1 fraction, not seconds: y peaks 2.8125 above the start at t = 0.75
				// and ends 2.5 above it, so _jumpTarget supplies only x.
				float y = from.y + v0y*t + 0.5f*g*t*t;
				
				_car.localPosition = new Vector3( x, y, _car.localPosition.z );
				
				// The finger goes down for the last 20% of the jump, and in the last 10% it slides
				// from fingerFrom.y to its mirror, -fingerFrom.y.
				if( t > 0.8f ) {
					if( _fingerUp.activeSelf) {
						_fingerUp.SetActive( false ); 
						_fingerDown.SetActive( true );
					}
					
					if( t > 0.9f ) {
						y = Mathfx.Hermite( fingerFrom.y, -fingerFrom.y, (t-0.9f)/0.1f );
						_fingerDown.transform.localPosition = new Vector3( fingerFrom.x, y, fingerFrom.z );
					}
				}
				
				yield return null;
			}
			
			// Slam Down
			delay = new Duration( 0.2f );
			Vector3 slamFrom = _car.localPosition;
			target = _slamTarget.localPosition;
			
			_slammingFX.Play();
			while( !delay.IsDone() && _isAnimating ) {	
				float x = Mathf.Lerp( slamFrom.x, target.x, delay.Value01() );
				float y = Mathf.Lerp( slamFrom.y, target.y, delay.Value01() );
				_car.localPosition = new Vector3( x, y, _car.localPosition.z );
				yield return null;
			}
			// Stop followed by Clear removes particles still alive, so none carry into the boost
			// or the next cycle.
			_slammingFX.Stop();
			_slammingFX.Clear();
			
			// Super boost
			_megaBoostFX.Play();
			delay = new Duration( 0.4f );
			Vector3 boostFrom = _car.localPosition;
			target = _boostTarget.localPosition;
			while( !delay.IsDone() && _isAnimating ) {
				float x = Mathf.Lerp( boostFrom.x, target.x, delay.Value01() );
				// Height stays at the slam end point; only x and a 0–5° tilt change.
				float y = boostFrom.y;
				_car.localRotation = Quaternion.Euler( 0f, 0f, Mathf.Lerp( 0f, 5f, delay.Value01() ) );
				_car.localPosition = new Vector3( x, y, _car.localPosition.z  );
				yield return null;
			}
			_megaBoostFX.Stop();
			_megaBoostFX.Clear();
			
			yield return null;
		}
	}
	
	protected override void Awake() {
		// Spawned unparented and then attached to _car, so the local offset, rotation and scale
		// that follow are relative to the car.
		Transform slamFX = Instantiate( _slammingFXPrefab, Vector3.zero, Quaternion.identity );
		slamFX.gameObject.layer = MetroWidget.GuiLayer;
		slamFX.parent = _car;
		slamFX.localPosition = new Vector3( 0f, 2f, 0.03f ); 
		slamFX.localRotation = Quaternion.Euler( new Vector3( -90f, 0f, 0f ) );
		slamFX.localScale = Vector3.one;
		_slammingFX = slamFX.GetComponent<ParticleSystem>(); 
		
		Transform boostFX = Instantiate( _megaBoostFXPrefab, Vector3.zero, Quaternion.identity );
		boostFX.gameObject.layer = MetroWidget.GuiLayer;
		boostFX.parent = _car;
		boostFX.localPosition = new Vector3( -1.75f, 0f, 0.03f ); 
		boostFX.localRotation = Quaternion.Euler( new Vector3( 0f, -90f, 0f ) );
		// The boost FX takes the car's local scale, unlike the slam FX at unit scale.
		boostFX.localScale = _car.localScale;
		_megaBoostFX = boostFX.GetComponent<ParticleSystem>(); 
		
		// Called last so AnimCR starts only after both particle references are set.
		base.Awake();
	}
}
