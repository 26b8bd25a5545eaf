/*
 * Packs a replay event into eight bytes, the frame number then the type, each as an int in
 * BitConverter's platform byte order.
 */
using UnityEngine;
using System;

public class ReplayEvent {
	public const int Size = 8;
	public enum Type {
		overdriveStart,
		overdriveStop,
		slamStart,
		slamEnd,
		crash
	};
	private byte[] _data;
	public ReplayEvent(int frame, Type type) {
		_data = new byte[Size];
		Buffer.BlockCopy(BitConverter.GetBytes(frame), 0, _data, 0, sizeof(int));
		Buffer.BlockCopy(BitConverter.GetBytes((int)type), 0, _data, sizeof(int), sizeof(int));
	}
	public ReplayEvent(byte[] data) {
		_data = new byte[Size];
		// Copies only the first Size bytes, so the source needs at least eight.
		Buffer.BlockCopy(data, 0, _data, 0, Size);
	}
	public int Frame() {
		return BitConverter.ToInt32(_data,0);
	}
	public Type EventType() {
		return (Type)BitConverter.ToInt32(_data,sizeof(int));
	}
	public byte[] ToByteArray() {
		return _data;
	}
}
