/*
 * Simulates one spring-damper wheel. Each physics step it casts a ray along the suspension's local
 * down onto the Ground layer, pushes the car body at the contact point, and places and spins a
 * detached wheel sprite. AddComponent runs Awake first, so the body and wheel given to Setup
 * replace the ones Awake picks. IsGrounded reports whether the latest step hit ground.
 */
using UnityEngine;

public class CarSuspension2D : MonoBehaviour {
	public Transform _wheel;
	public Rigidbody2D _body;

	private float _wheelZ = 0;
	private float _wheelRadius = 0;
	private float _wheelCirc = 0;
	private float _suspensionDistance = 0;
	private Transform _transform = null;
	private Vector3 _lastPosition;
	private float _wheelRotation = 0;
	private int _layerMask = 0;
	private bool _grounded = false;

	private float _springK = 600f;
	private float _damping = 10f;

	public CarSuspension2D Setup(Rigidbody2D body, Transform wheel) {
		_body = body; _wheel = wheel;
		return this;
	}
	private void Awake () {
		_transform = transform;
		_body = rigidbody2D;
		_layerMask = 1 << LayerMask.NameToLayer("Ground");
	}

	private void Start() {
		Vector3 size = (_wheel.GetComponent<SpriteRenderer>() ?? _wheel.GetComponentInChildren<SpriteRenderer>()).bounds.size;
		_wheelRadius = size.x * 0.5f;
		_wheelCirc = 2 * Mathf.PI * _wheelRadius;
		// The travel reaches half a radius below the wheel's bottom. With the suspension at y 0,
		// the wheel at y -1 and radius 0.5, it is 0 - (-1 - 0.75) = 1.75.
		_suspensionDistance = _transform.position.y - (_wheel.position.y - 1.5f * _wheelRadius);
		// Unparented so the wheel can be placed in world space each step without following the
		// body's transform.
		_wheel.parent = null;

		_wheelZ = _wheel.transform.position.z;
	}

	private void FixedUpdate () {
		Vector2 origin = _transform.position;
		Vector2 direction = (_transform.rotation * Vector3.down).XY();	

		RaycastHit2D hitInfo = Physics2D.Raycast(origin,direction, _suspensionDistance, _layerMask);
		Debug.DrawLine(origin,origin + direction * _suspensionDistance);
		if ( hitInfo.transform != null) {
			// we hit something, meaning we are grounded
			float dist = Mathf.Max(0, _transform.position.y - hitInfo.point.y);
			
			float compression = _suspensionDistance - dist;
			float vdot = Vector2.Dot( _body.velocity.normalized, direction);
			
			// Spring term plus damping on the velocity component along the ray; a compression of
			// 0.2 alone gives 600 * 0.2 = 120.
			float force = _springK * compression + vdot * _body.velocity.magnitude * ( _damping / Time.deltaTime );
			
			_body.AddForceAtPosition(-force * direction, hitInfo.point);
			
			Vector3 wheelTarget = hitInfo.point - direction * _wheelRadius + _body.velocity * Time.deltaTime;
			wheelTarget.z = _wheelZ;
			_wheel.position = wheelTarget;
			
			// Degrees turned equal horizontal travel over circumference times 360; moving right
			// gives a negative, clockwise spin.
			_wheelRotation = (_lastPosition.x - _transform.position.x) * 360 / _wheelCirc;
			_wheel.transform.Rotate( new Vector3(0,0,_wheelRotation));
			_grounded = true;
		}
		else {
			// wheel free
			Vector3 wheelTarget = _transform.position + (Vector3)direction * (_suspensionDistance - _wheelRadius) + (Vector3)_body.velocity * Time.deltaTime;
			wheelTarget.z = _wheelZ;
			_wheel.position = wheelTarget;
			// Airborne spin decays toward zero by a deltaTime fraction each step.
			_wheelRotation = Mathf.Lerp( _wheelRotation, 0, Time.deltaTime);
			_wheel.transform.Rotate( new Vector3(0,0,_wheelRotation));
			_grounded = false; 
		}
	
		
		_lastPosition = _transform.position;
	}

	public bool IsGrounded() {
		return _grounded;
	}
}
