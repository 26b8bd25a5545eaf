/*
 * After each frame's updates, moves the camera onto the target's x and y, keeping its own depth.
 */
using UnityEngine;

public class TestCameraFollow : MonoBehaviour {
	public Transform _target = null;
	private void LateUpdate() {
		if ( _target != null ) {
			Vector3 camPos = _target.position;
			camPos.z = transform.position.z;
			
			transform.position = camPos;
		}
	}
}
