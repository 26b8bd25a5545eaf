using UnityEngine;

/// <summary>
/// Empty room in a layout (mass 1 unless given); children put in it overlap over its zone.
/// </summary>
public class MetroSpacer : MetroWidget
{
	public static MetroSpacer Create()
	{
		return Create(1f);
	}

	public static MetroSpacer Create(float mass)
	{
		GameObject go = new GameObject(typeof(MetroSpacer).ToString());
		MetroSpacer spacer = go.AddComponent<MetroSpacer>();
		spacer.SetMass(mass);
		return spacer;
	}

	public new MetroSpacer SetFixedSize(float size)
	{
		base.SetFixedSize(size);
		return this;
	}
}
