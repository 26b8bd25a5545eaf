/*
 * Packs one body sample into twelve bytes: x and y position, then the z Euler angle in degrees,
 * all as floats.
 */
using UnityEngine;

public struct ReplayFrame {
	public const int Size = 12;
	private byte[] _data;

	public ReplayFrame(Transform t) {
		_data = new byte[Size];
		float x = t.position.x;
		float y = t.position.y;
		float z = t.rotation.eulerAngles.z;

		System.Buffer.BlockCopy(System.BitConverter.GetBytes(x),0,_data,0,sizeof(float));
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(y),0,_data,sizeof(float),sizeof(float));
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(z),0,_data,2*sizeof(float),sizeof(float));
	}

	public ReplayFrame(byte[] data) {
		_data = new byte[Size];
		System.Buffer.BlockCopy(data,0,_data,0,Size);
	}

	public Vector2 Position() {
		float x = System.BitConverter.ToSingle(_data,0);
		float y = System.BitConverter.ToSingle(_data,sizeof(float));
		return new Vector2(x,y);
	}

	public Quaternion Rotation() {
		// Only the z angle is kept, so any x or y rotation of the recorded transform is lost on
		// playback.
		return Quaternion.Euler(0, 0, System.BitConverter.ToSingle(_data,2*sizeof(float)));
	}

	/// <summary>
	/// Returns the internal array, not a copy.
	/// </summary>
	public byte [] ToByteArray() {
		return _data;
	}
}
