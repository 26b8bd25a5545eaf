/*
 * Drives a two-wheeled 2D car. On wake it takes the body's Rigidbody2D, sets its mass, and
 * attaches a CarSuspension2D to each suspension transform, storing the back wheel first. Every
 * physics step it first adds air-time spin from the input's Tilting flag, then pushes the body
 * forward while either wheel reports ground.
 */
using UnityEngine;

public class CarController2D : Entity {
	private Rigidbody2D _carRigidbody = null;

	public Transform _body = null;
	public Transform _frontWheel = null;	
	public Transform _backWheel = null;
	public Transform _frontSuspension = null;
	public Transform _backSuspension = null;

	
	private CarInputController _carInputController = null;
	public CarInputController CarInput { get {
			if ( _carInputController == null ) {
				_carInputController = GetComponent<CarInputController>() ?? gameObject.AddComponent<PlayerInputController>();
			}
			return _carInputController;
		}}
	
	private CarSuspension2D[] _wheels = new CarSuspension2D[2];

	private float _topSpeed = 50;
	private float _acceleration = 20;
	private float _mass = 50;
	private float _tiltVelocity = 500;
	private float _tiltOppositeBoost = 1.3f;

	public override void OnMessage (EntityMessage m)
	{
	}
	
	protected override void OnAwake() {
		_carRigidbody = _body.rigidbody2D;
		_carRigidbody.mass = _mass;

		_wheels[0] = SetupSuspension(_backSuspension, _backWheel);
		_wheels[1] = SetupSuspension(_frontSuspension, _frontWheel);
	}
	
	
	protected override void OnStart() {
	}

	private CarSuspension2D SetupSuspension(Transform suspension, Transform wheel) {
		return suspension.gameObject.AddComponent<CarSuspension2D>().Setup(_carRigidbody,wheel);

	}

	private void FixedUpdate() {
		HandleTilt();
		HandleSpeed();
	}

	private bool IsGrounded(){
		return _wheels[0].IsGrounded() || _wheels[1].IsGrounded();
	}

	private float GetSpeed() {
		return _carRigidbody.velocity.x;
	}
	
	private void HandleSpeed() {
		if (IsGrounded()) {
			// Thrust fades linearly from full at standstill to none at _topSpeed. At 25 units/s
			// InverseLerp gives 0.5, so the force is 50 * 0.5 * 20 = 500; backward speed clamps to
			// the full 1000.
			_carRigidbody.AddForce( new Vector2(_mass * Mathf.InverseLerp( _topSpeed, 0, GetSpeed()) * _acceleration,0));
		}
	}

	private void HandleTilt() {
		float tilt = CarInput.Tilting ? -1 : 0.2f;
		if ( ! IsGrounded() && tilt != 0) {
			float angularVelocity = _carRigidbody.angularVelocity;
			float boost = 1;
			// Spin that opposes the current rotation gets 1.3x. Tilting (-1) while turning at +100
			// deg/s adds 500 * -1 * 1.3 * 0.02 = -13 deg/s in a 0.02 s step.
			if ( tilt * angularVelocity < 0 )
				boost = _tiltOppositeBoost;
			_carRigidbody.angularVelocity += _tiltVelocity * tilt * boost * Time.deltaTime;
		}
	}
}
