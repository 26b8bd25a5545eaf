/*
 * Tracks ground contact from collision callbacks: each physics step clears the flag, and any enter
 * or stay contact sets it again.
 */
using UnityEngine;

public class CarWheel2D : MonoBehaviour {
	public CarWheel2D Setup(CarController2D carController) {
		return this;
	}
	private bool _grounded = false;
	public bool IsGrounded() {
		return _grounded;
	}
	private void FixedUpdate() {
		_grounded = false;
	}
	private void OnCollisionEnter2D(Collision2D collision) {
		_grounded = true;
	}
	private void OnCollisionStay2D(Collision2D collision) {
		_grounded = true;
	}
}
