/*
 * Turns a car visual into a scalable menu icon by attaching this component to the GameObject built
 * by CarGOFactory. The BodyConfig path uses the black visual of a profile made from the body id,
 * while the CarProfile path uses the normal visual. Bounds and texture size come from the sprites
 * named "Body" or containing "Wheel" under the "Pivot" child.
 */
using UnityEngine;
using System;

public class WidgetIconCar : MetroIcon
{
	public static MetroIcon Create(BodyConfig config, bool animate, float scale)
	{
		var car = CarGOFactory.CreateBlackVisualGO(CarProfileFactory.CreateBasedOnConfigIDs(config.BodyID));
		return Create(car, animate, scale);
	}

	public static MetroIcon Create(CarProfile car, bool animate, float scale)
	{
		var carIcon = CarGOFactory.CreateVisualGO(car);
		return Create(carIcon, animate, scale);
	}

	private static MetroIcon Create(GameObject car, bool animate, float scale)
	{
		// A null car from the factory logs a warning and yields null, so callers must handle a
		// missing icon.
		if(car != null)
		{
			WidgetIconCar myCarIcon = car.AddComponent<WidgetIconCar>();
			myCarIcon._pivot = car.transform.Find("Pivot");
			myCarIcon.SetScale(scale);
			if(myCarIcon._pivot == null)
			{
				Debug.LogWarning("Pivot is null");
			}

			// animate
			Animator[] animators = myCarIcon.GetComponentsInChildren<Animator>();
			foreach(Animator animator in animators)
			{
				// Animators are enabled or disabled to match the animate flag, so a false flag
				// leaves the car still.
				animator.enabled = animate;
			}

			return myCarIcon;
		}
		else
		{
			Debug.LogWarning("No car icon was created. Invalid car profile");
		}

		return null;
	}

	public override Bounds GetBounds()
	{
		Bounds b = new Bounds();
		bool hasBounds = false;
		// Inactive renderers are included, so hidden wheels still count toward the world-space
		// union.
		foreach(SpriteRenderer sr in _pivot.GetComponentsInChildren<SpriteRenderer>(true))
		{
			if(sr.name == "Body" || sr.name.Contains("Wheel"))
			{
				if(!hasBounds)
				{
					b = sr.bounds;
					hasBounds = true;
				}
				else
				{
					b.Encapsulate(sr.bounds);
				}
			}
		}
		if(!hasBounds)
		{
			// With no matching sprites, the result is a zero-size box at the pivot.
			b = new Bounds(_pivot.position, Vector3.zero);
		}
		return  b;
	}

	public override Vector2 GetTextureSize()
	{
		Bounds b = new Bounds();
		bool hasBounds = false;

		foreach(SpriteRenderer sr in _pivot.GetComponentsInChildren<SpriteRenderer>(true))
		{
			if(sr.name == "Body" || sr.name.Contains("Wheel"))
			{
				if(!hasBounds)
				{
					// Sprite bounds are in the sprite's own space, so the size ignores the
					// transform scale that GetBounds includes.
					b = sr.sprite.bounds;
					hasBounds = true;
				}
				else
				{
					b.Encapsulate(sr.sprite.bounds);
				}
			}
		}
		if(!hasBounds)
		{
			b = new Bounds(_pivot.position, Vector3.zero);
		}
		return new Vector2(b.size.x, b.size.y);
	}

	protected override void SetVisible(bool visible)
	{
		if(_pivot != null)
		{
			foreach(Renderer r in _pivot.GetComponentsInChildren<Renderer>())
			{
				r.enabled = visible;
			}
		}
		base.SetVisible(visible);
	}

	protected override void Cleanup()
	{
		base.Cleanup();
		if(AutoSingleton<MemoryManager>.IsCreated())
		{
			// Asks the memory manager, only when it already exists, to unload assets later, once
			// this car's visuals are gone.
			AutoSingleton<MemoryManager>.Instance.DelayUnloadUnusedAssets();
		}
	}
}
