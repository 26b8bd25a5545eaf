/*
 * Holds a camera reference for the scene; Awake does nothing.
 */
using UnityEngine;

public class Test2DGround : MonoBehaviour {
	public Camera _camera = null;
	private void Awake() {
	}
}
