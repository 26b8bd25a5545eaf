/*
 * Records a replay of this object's rigidbodies. While enabled it turns game messages about boost,
 * slam and crash into replay events. StartRecording runs a coroutine that samples each body's
 * position and rotation at the replay's rate until StopRecording is called. Events are dropped
 * while no replay exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReplayRecorder : MonoBehaviour {
	private Replay _replay = null;
	void OnEnable() {
		GameEvents.EntityMessageEvent += OnEntityMessage;
	}
	void OnDisable() {
		GameEvents.EntityMessageEvent -= OnEntityMessage;
	}

	private bool _stop = false;

	private void OnEntityMessage(EntityMessage message) { 
		if ( message is EMCarBoostStateChange) {
			EMCarBoostStateChange boostChange = message as EMCarBoostStateChange;
			OnBoostStateChanged(boostChange.PreviousBS,boostChange.NewBS);
		}
		else if ( message is EMCarStunt || message is EMCarLandingStunt) {
		}
		else if ( message is EMCarCrash) {
			OnCrash();
		}
		else if (message is EMCarSlamStateChange) {
			EMCarSlamStateChange slamChange = message as EMCarSlamStateChange;
			OnSlammingStateChanged(slamChange.State == SlamState.start); 
		}
	}

	private void OnCrash() {
		if ( _replay != null ) {
			_replay.AddEvent(ReplayEvent.Type.crash);
		}
	}

	private void OnBoostStateChanged(BoostState previous, BoostState current) {
		if ( _replay != null ) {
			// Entering megaBoost adds overdriveStart even if the previous state was also
			// megaBoost; only leaving it adds overdriveStop.
			if ( current == BoostState.megaBoost) {
				_replay.AddEvent(ReplayEvent.Type.overdriveStart);
			}
			else if (previous == BoostState.megaBoost) {
				_replay.AddEvent(ReplayEvent.Type.overdriveStop);
			}
		}
	}

	private void OnSlammingStateChanged(bool slamming) {
		if ( _replay != null ) {
			if ( slamming )
				_replay.AddEvent(ReplayEvent.Type.slamStart);
			else
				_replay.AddEvent(ReplayEvent.Type.slamEnd);
		}
	}

	/// <summary>
	/// Each call replaces the previous replay with a new, empty one, and stops the previous recording.
	/// </summary>
	public void StartRecording() {
		StopAllCoroutines();
		_stop = false;
		_replay = new Replay();
		StartCoroutine( RecordReplayCR() );
	} 
	public void StopRecording() {
		_stop = true;
	}

	private IEnumerator RecordReplayCR() {
		int rate = _replay.Rate();

		int fixedUpdateRate = Device.GetFixedUpdateRate();
		// Integer division: at 50 fixed steps per second and a rate of 10, a sample is taken every
		// 5 steps; a rate of 15 gives 3.
		int interval = fixedUpdateRate / rate;

		Dictionary<Transform,string> paths = new Dictionary<Transform, string>();
		// The body set is fixed when recording starts; inactive children are skipped, and bodies
		// added later are never sampled.
		foreach (Rigidbody body in gameObject.GetComponentsInChildren<Rigidbody>(false)) {
			Transform t = body.transform;
			paths.Add(t,t.GetPath());
		}

		while ( ! _stop ) {

			foreach (Transform t in paths.Keys) {
				_replay.AddSample(paths[t], new ReplayFrame(t));
			}

			// Checking _stop here ends the recording within one fixed step instead of after the
			// full interval.
			for ( int i = 0; i < interval && ! _stop; ++i) {
				yield return new WaitForFixedUpdate();
			}
		}
	}
	public Replay GetReplay() {
		return _replay;
	}
}
