using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's car, on the root of a body prefab with its Rigidbody, driven from the profile's
/// CarSetup. No file states these rules; they are derived from the names and the callers:
/// - Start: after the run's startup message, the car waits until the player's first input, then it
///   is started and drives itself.
/// - Gas: each real second of driving burns one unit of the tank (_gasFullAmount); with an empty tank
///   the car only coasts. A gas pickup fills the tank.
/// - End: the car crashes when its roof touches the ground (a landing upside down), except in the
///   start phase (EMCarSetup); once started, a car standing still for 2 s (stuck), or out of gas
///   and getting no further for 2 s, ends the run the same way.
/// - Control: holding tilts the car backwards in the air, letting go eases it towards
///   _tiltAutoForwardAmplitude; a slam in the air pushes it down until it lands, and the slam
///   landing gives a mega boost.
/// The ground is WorldManager's height and normal: wheels, body corners and roof are pushed out of
/// it by impulses (inertia equal to the mass, as the engine's rigidbody turns torque).
/// </summary>
public class CarController : Entity
{
	private const float StillSpeed = 0.5f;
	private const float StillSeconds = 2f;
	private const float BodyFriction = 0.5f;
	private const float RollingResistance = 1f;

	public Transform[] _visuals = new Transform[0];
	public Transform _frontWheel;
	public Transform _backWheel;
	public float _wheelRadius = 0.35f;

	private Rigidbody _rigidbody;
	private CarSetup _setup;
	private CarInputController _input;
	private Vector3[] _bodyPoints;
	private Vector3[] _roofPoints;
	private bool _startup;
	private bool _started;
	private bool _startPhase;
	private bool _crashed;
	private bool _slamming;
	private float _slamTime;
	private float _stillTime;
	private float _bestX;

	private bool _inAir;
	private float _airTime;
	private float _airRotation;
	private float _airStartX;
	private float _airMaxHeight;
	private bool _handsFree;
	private int _flipsAnnounced;
	private float _wheelieTime;
	private bool _wheelieBack;

	public CarBoost CarBoost { get; private set; }
	public CarGas CarGas { get; private set; }

	public Vector3 Velocity
	{
		get { return _rigidbody != null ? _rigidbody.velocity : Vector3.zero; }
	}

	public CarInputController Input
	{
		get
		{
			if (_input == null)
			{
				_input = GetComponent<CarInputController>();
				if (_input == null)
				{
					_input = gameObject.AddComponent<PlayerInputController>();
				}
			}
			return _input;
		}
	}

	protected override void OnAwake()
	{
		CarBoost = new CarBoost(this, new CarSetup());
	}

	public void Setup(CarProfile profile)
	{
		_setup = CarSettings.GetCarSetup(profile);
		_rigidbody = GetComponent<Rigidbody>();
		_rigidbody.mass = _setup._mass;
		_rigidbody.angularDrag = _setup._angularDrag;
		_rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		CarGas = new CarGas(_setup._gasFullAmount);
		CarBoost = new CarBoost(this, _setup);

		// The body box comes from the body sprite, taken while the car still stands upright.
		Bounds b = new Bounds(transform.position + new Vector3(0f, 0.2f, 0f), new Vector3(2f, 0.8f, 0f));
		Transform body = transform.Find("Pivot/Body");
		if (body != null && body.GetComponent<Renderer>() != null)
		{
			b = body.GetComponent<Renderer>().bounds;
		}
		Vector3 min = transform.InverseTransformPoint(b.min), max = transform.InverseTransformPoint(b.max);
		_bodyPoints = new Vector3[] { new Vector3(min.x, min.y, 0f), new Vector3(max.x, min.y, 0f) };
		_roofPoints = new Vector3[] { new Vector3(min.x, max.y, 0f), new Vector3(0f, max.y, 0f), new Vector3(max.x, max.y, 0f) };
	}

	public bool IsStarted()
	{
		return _started;
	}

	public bool IsCrashed()
	{
		return _crashed;
	}

	public void Crash()
	{
		if (_crashed)
		{
			return;
		}
		_crashed = true;
		EndSlam();
		if (CarBoost != null)
		{
			CarBoost.Stop();
		}
		CarFX fx = GetComponent<CarFX>();
		if (fx != null)
		{
			fx.PlayExplosionFX();
		}
		EntityMessage.Send(new EMCarCrash(this, null));
	}

	public override void OnMessage(EntityMessage message)
	{
		if (message is EMCarStartup)
		{
			_startup = true;
		}
		else if (message is EMCarSetup)
		{
			_startPhase = (message as EMCarSetup).IsSetup;
		}
	}

	private void OnEnable()
	{
		GameEvents.PickupEvent += OnPickup;
	}

	private void OnDisable()
	{
		GameEvents.PickupEvent -= OnPickup;
	}

	private void OnPickup(Pickup pickup, LootItemAmount loot)
	{
		if (CarGas != null && loot.LootItemId == LootItemFactory.LOOT_GAS)
		{
			CarGas.Fill();
		}
	}

	#region Physics

	private void FixedUpdate()
	{
		if (_setup == null || !WorldManager.IsCreated() || Time.timeScale <= 0f)
		{
			return;
		}
		WorldManager world = AutoSingleton<WorldManager>.Instance;
		float dt = Time.fixedDeltaTime;
		float realDt = dt / Time.timeScale;

		bool back = false, front = false, body = false, roof = false;
		for (int pass = 0; pass < 2; pass++)
		{
			back |= _backWheel != null && Contact(world, transform.InverseTransformPoint(_backWheel.position), _wheelRadius, 0f, dt);
			front |= _frontWheel != null && Contact(world, transform.InverseTransformPoint(_frontWheel.position), _wheelRadius, 0f, dt);
			foreach (Vector3 p in _bodyPoints)
			{
				body |= Contact(world, p, 0f, BodyFriction, dt);
			}
			foreach (Vector3 p in _roofPoints)
			{
				roof |= Contact(world, p, 0f, BodyFriction, dt);
			}
		}
		bool grounded = back || front;
		Vector3 normal = world.GetNormal(transform.position.x);

		if (roof && !_startPhase)
		{
			Crash();
		}
		if (!_started && _startup && !_crashed && (Input.InputOnce || Input.Tilting || Input.Slamming))
		{
			_started = true;
		}

		Drive(grounded, normal, dt, realDt);
		UpdateStunts(world, grounded, back, front, back || front || body || roof, normal, dt);
		if (!_inAir)
		{
			EndSlam();
		}
		else
		{
			Tilt(dt);
			if (!_crashed && _started && !_slamming && Input.Slamming)
			{
				_slamming = true;
				_slamTime = 0f;
				CarFX fx = GetComponent<CarFX>();
				if (fx != null)
				{
					fx.StartSlamFX();
				}
				EntityMessage.Send(new EMCarSlamStateChange(this, null, SlamState.start));
			}
			if (_slamming)
			{
				_slamTime += dt;
				_rigidbody.velocity += Vector3.up * _setup._slamForce * -Physics.gravity.y * dt;
			}
		}
		CarBoost.Update(realDt);

		if (_started && !_crashed)
		{
			bool progress = transform.position.x > _bestX;
			_bestX = Mathf.Max(_bestX, transform.position.x);
			_stillTime = _rigidbody.velocity.magnitude >= StillSpeed && (progress || !CarGas.IsEmpty) ? 0f : _stillTime + realDt;
			if (_stillTime >= StillSeconds)
			{
				Crash();
			}
		}
	}

	/// <summary>
	/// Pushes the car out of the ground at one of its local points (a wheel centre with its radius,
	/// or a body point) and cancels the point's speed into the ground; body points also rub.
	/// </summary>
	private bool Contact(WorldManager world, Vector3 local, float radius, float friction, float dt)
	{
		Vector3 p = transform.TransformPoint(local);
		Vector3 n = world.GetNormal(p.x);
		float depth = (world.GetHeight(p.x) - p.y) * n.y + radius;
		if (depth <= 0f)
		{
			return false;
		}
		Vector3 r = p - n * radius - _rigidbody.worldCenterOfMass;
		float rn = r.x * n.y - r.y * n.x;
		float k = 1f + rn * rn;
		float w = _rigidbody.angularVelocity.z;
		Vector3 vp = _rigidbody.velocity + Physics.gravity * dt + new Vector3(-w * r.y, w * r.x, 0f);
		float vn = Vector3.Dot(vp, n);
		if (vn < 0f)
		{
			float j = -vn / k;
			Vector3 impulse = n * j;
			if (friction > 0f)
			{
				Vector3 t = new Vector3(n.y, -n.x, 0f);
				impulse += t * Mathf.Clamp(-Vector3.Dot(vp, t) / (1f + Vector3.Dot(r, n) * Vector3.Dot(r, n)), -friction * j, friction * j);
			}
			_rigidbody.velocity += impulse;
			_rigidbody.angularVelocity += new Vector3(0f, 0f, r.x * impulse.y - r.y * impulse.x);
		}
		float push = depth * 0.8f / k;
		transform.position += n * push;
		transform.rotation = Quaternion.AngleAxis(rn * push * Mathf.Rad2Deg, Vector3.forward) * transform.rotation;
		return true;
	}

	/// <summary>
	/// On the wheels, a started car with gas speeds up along the ground, less the nearer it is to
	/// its (boosted) top speed; otherwise it slows down by rolling.
	/// </summary>
	private void Drive(bool grounded, Vector3 normal, float dt, float realDt)
	{
		if (!grounded)
		{
			return;
		}
		Vector3 t = new Vector3(normal.y, -normal.x, 0f);
		float speed = Vector3.Dot(_rigidbody.velocity, t);
		if (_started && !_crashed && !CarGas.IsEmpty)
		{
			float maxSpeed = _setup._maxSpeed * CarBoost.MaxSpeedFactor;
			_rigidbody.velocity += t * _setup._acceleration * CarBoost.AccelerationFactor * Mathf.InverseLerp(maxSpeed, 0f, speed) * dt;
			CarGas.Use(realDt);
		}
		else
		{
			_rigidbody.velocity -= t * Mathf.Sign(speed) * Mathf.Min(Mathf.Abs(speed), RollingResistance * dt);
		}
	}

	/// <summary>
	/// In the air, holding spins the car backwards (harder against the current spin), up to the
	/// spin limit; letting go eases it towards its forward lean.
	/// </summary>
	private void Tilt(float dt)
	{
		if (!_started || _crashed)
		{
			return;
		}
		float w = _rigidbody.angularVelocity.z;
		float limit = _setup._tiltVelocityLimit;
		if (Input.Tilting)
		{
			w += _setup._tiltAcceleration * (w < 0f ? _setup._tiltOppositeBoost : 1f) * dt;
		}
		else
		{
			float angle = Mathf.DeltaAngle(0f, transform.eulerAngles.z) * Mathf.Deg2Rad;
			w = Mathf.MoveTowards(w, Mathf.Clamp((_setup._tiltAutoForwardAmplitude - angle) * 2f, -limit, limit), _setup._tiltAcceleration * dt);
		}
		_rigidbody.angularVelocity = new Vector3(0f, 0f, Mathf.Clamp(w, -limit, limit));
	}

	private void EndSlam()
	{
		if (_slamming)
		{
			_slamming = false;
			CarFX fx = GetComponent<CarFX>();
			if (fx != null)
			{
				fx.StopSlamFX();
			}
			EntityMessage.Send(new EMCarSlamStateChange(this, null, SlamState.stop));
			if (!_crashed)
			{
				CarBoost.MegaBoost();
			}
		}
	}

	#endregion

	#region Stunts

	/// <summary>
	/// Counts what happens between leaving the ground and touching it again: full turns (within
	/// 45 degrees) as back or front flips, 2 s as hang time, 8 m up as big air, 50 m along as a long
	/// jump, the lean against the ground as a perfect, great or good landing, no input as hands
	/// free, and for a slam 1 s as a long slam and a level landing as a perfect slam landing. A
	/// wheelie of 1 s counts when both wheels are down again.
	/// </summary>
	private void UpdateStunts(WorldManager world, bool grounded, bool back, bool front, bool touching, Vector3 normal, float dt)
	{
		List<StuntEvent> stunts = new List<StuntEvent>();
		if (!touching)
		{
			if (!_inAir)
			{
				_inAir = true;
				_airTime = _airRotation = _airMaxHeight = 0f;
				_airStartX = transform.position.x;
				_handsFree = true;
				_flipsAnnounced = 0;
			}
			_airTime += dt;
			_airRotation += _rigidbody.angularVelocity.z * dt;
			_airMaxHeight = Mathf.Max(_airMaxHeight, transform.position.y - world.GetHeight(transform.position.x));
			_handsFree &= !Input.Tilting;
			int flips = Mathf.FloorToInt(Mathf.Abs(_airRotation) / (2f * Mathf.PI));
			if (flips > _flipsAnnounced && !_crashed)
			{
				_flipsAnnounced = flips;
				EntityMessage.Send(new EMCarStunt(this, null, _airRotation > 0f ? StuntEvent.backFlip : StuntEvent.frontFlip));
			}
			_wheelieTime = 0f;
			return;
		}
		if (_inAir)
		{
			_inAir = false;
			if (_crashed || !grounded || _airTime < 0.3f)
			{
				return;
			}
			int flips = Mathf.FloorToInt((Mathf.Abs(_airRotation) + Mathf.PI * 0.25f) / (2f * Mathf.PI));
			for (int i = 0; i < flips; i++)
			{
				stunts.Add(_airRotation > 0f ? StuntEvent.backFlip : StuntEvent.frontFlip);
			}
			if (_airTime >= 2f) { stunts.Add(StuntEvent.hangTime); }
			if (_airMaxHeight >= 8f) { stunts.Add(StuntEvent.bigAir); }
			if (transform.position.x - _airStartX >= 50f) { stunts.Add(StuntEvent.longJump); }
			float lean = Vector3.Angle(transform.up, normal);
			if (_airTime >= 0.5f)
			{
				if (lean <= 5f) { stunts.Add(StuntEvent.perfectLanding); }
				else if (lean <= 10f) { stunts.Add(StuntEvent.greatLanding); }
				else if (lean <= 20f) { stunts.Add(StuntEvent.goodLanding); }
			}
			if (_handsFree && _airTime >= 1f) { stunts.Add(StuntEvent.handsFreeLanding); }
			if (_slamming)
			{
				if (_slamTime >= 1f) { stunts.Add(StuntEvent.longSlam); }
				if (lean <= 10f) { stunts.Add(StuntEvent.perfectSlamLanding); }
			}
		}
		else if (back != front)
		{
			_wheelieBack = back;
			_wheelieTime += dt;
		}
		else if (back && front)
		{
			if (_wheelieTime >= 1f && !_crashed)
			{
				stunts.Add(_wheelieBack ? StuntEvent.backWheelie : StuntEvent.frontWheelie);
			}
			_wheelieTime = 0f;
		}
		if (stunts.Count > 0)
		{
			CarBoost.AddStunts(stunts);
			EntityMessage.Send(new EMCarLandingStunt(this, null, stunts));
			GameEvents.OnStuntsLanded(stunts);
		}
	}

	#endregion
}
