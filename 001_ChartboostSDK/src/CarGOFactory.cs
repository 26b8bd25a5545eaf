/*
 * Builds car GameObjects from a CarProfile. It loads a body prefab from Resources, tints the
 * body's listed parts with the primary color, and attaches add-on prefabs under named anchor
 * transforms. All three public entry points funnel into CreateGO, and a null GameSetup alone
 * selects visual-only mode. That mode skips effect add-ons and wheel components, then destroys the
 * CarController, the rigidbody and every GameObject holding a collider. In game mode, spoiler,
 * engine, decal and bomb instances are appended to the controller's _visuals array, and the wheel
 * transforms are handed to the controller.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CarGOFactory
{	
	// Visuals only version
	public static GameObject CreateBlackVisualGO(CarProfile carProfile)
	{
		// Passes no setup, so the car is built in visual-only mode.
		GameObject go = CreateGO(carProfile, null, null);
		
		if (go == null)
			return null;
		
		// Runs after all add-ons are attached, so their sprites are blackened too, giving a
		// silhouette.
		foreach(SpriteRenderer sr in go.GetComponentsInChildren<SpriteRenderer>())
			sr.color = Color.black;
		
		return go;
	}
	
	// Visuals only version
	public static GameObject CreateVisualGO(CarProfile carProfile)
	{
		return CreateGO(carProfile, null, null);
	}
	
	public static GameObject CreateGameGO(CarProfile carProfile, GameSetup gameSetup, RoadTripGameStats stats)
	{
		return CreateGO(carProfile, gameSetup, stats);
	}
	
	private static GameObject CreateGO(CarProfile carProfile, GameSetup gameSetup, RoadTripGameStats stats)
	{
		// Only the setup decides the mode: a setup with null stats still builds a game car, just
		// without a bomb.
		bool visualOnly = gameSetup == null;
		
		GameObject go = null;
		CarController cc = null;
		
		// Add body & color it	
		if(carProfile != null)
		{
			BodyConfig bodyConfig = carProfile.GetBodyConfig();
			// For a BodyID of "A" this loads "Bodies/ABodyPrefab"; a missing prefab leaves go
			// null, so the method returns null.
			string prefabPath = "Bodies/" + bodyConfig.BodyID + "BodyPrefab";
			GameObject bodyPrefab = Resources.Load<GameObject>(prefabPath);
			
			if(bodyPrefab != null)
			{
				go = Object.Instantiate(bodyPrefab);
			
				if(go != null)
				{
					cc = go.GetComponent<CarController>();
					
					// Each entry is a path searched with Transform.Find from the body root; names
					// with no match or no SpriteRenderer are silently skipped.
					foreach(string s in bodyConfig.ColoredParts)
					{
						Transform child = go.transform.Find(s);
						
						if(child != null)
						{
							SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
							
							if(sr != null)
								sr.color = carProfile.GetPrimaryColor();
						}
					}
				}
			}
			
			// These mods are the only mods required by the game
			if(go != null && cc != null)
			{
				// Add-ons are attached only when the body prefab carries a CarController; without
				// one, the bare tinted body is returned.
				List<AddOnConfig> aocs = carProfile.GetAddOnConfigs();
				foreach(AddOnConfig aoc in aocs)
				{			
					switch(aoc.Category)
					{
						case AddOnCategory.wheel:
							AddWheelsAddOn(aoc, go, cc, visualOnly);
							break;
						
						case AddOnCategory.spoiler:
							AddAddOn(aoc, go, cc, visualOnly, "Pivot/SpoilerAnchor", carProfile.GetPrimaryColor(), 0f);
							break;
						
						case AddOnCategory.engine:
							AddAddOn(aoc, go, cc, visualOnly, "Pivot/EngineAnchor", Color.white, 0f);
							break;
						
						case AddOnCategory.decal:
							// The decal sits on Pivot itself, offset 0.009 toward negative z so it
							// is separated in depth from the body sprites.
							AddAddOn(aoc, go, cc, visualOnly, "Pivot", carProfile.GetSecondaryColor(), -0.009f);
							break;
						
						case AddOnCategory.boostFX:
							
							// Defaults to the Pivot origin at z 1; when the body has a renderer, x
							// becomes the minimum x of its bounds.
							Vector3 boostPos = new Vector3(0f, 0f, 1f);						
							Transform body = go.transform.Find("Pivot/Body");
							if(body != null && body.renderer != null)
								boostPos = new Vector3(body.renderer.bounds.min.x, 0, 1f);
								
							AddFXAddOn(aoc, go, visualOnly, "Pivot", "BoostFX", boostPos);
							break;
							
						case AddOnCategory.trailFX:
							Vector3 trailPos = new Vector3(0f, 0f, 1f);
							// The trail prefab is instantiated twice, once under each wheel
							// anchor, and both instances are named "TrailFX".
							AddFXAddOn(aoc, go, visualOnly, "Pivot/WheelFront", "TrailFX", trailPos);
							AddFXAddOn(aoc, go, visualOnly, "Pivot/WheelBack", "TrailFX", trailPos);
							break;
					}
				}
				
				// Bomb
				if(gameSetup != null && stats != null)
				{
					// A Time of zero or less means no bomb is attached.
					int bombTimer = gameSetup.Conditions.Time;
					
					// Add bomb?
					if(bombTimer > 0)
					{
						GameObject bombGO = AddCarDecoration("Game/Bomb", "Pivot/BombAnchor", go, cc, visualOnly);
						
						if(bombGO != null)
						{
							Bomb bomb = bombGO.GetComponent<Bomb>();
							bomb.Setup(bombTimer, cc, stats);
						}
					}
				}
				
				// Optimization: remove unused components
				if (visualOnly)
				{
					// Object.Destroy takes effect at the end of the current frame, so the returned
					// object still briefly holds these components.
					Object.Destroy (cc);
					Object.Destroy (go.rigidbody);
										
					Collider[] colliders = go.GetComponentsInChildren<Collider>();
					foreach (Collider collider in colliders)
					{
						// Removes each collider's whole GameObject, including its children, not
						// just the Collider component.
						Object.Destroy(collider.gameObject);
					}
				}
				else
				{
					// Drops null entries from the controller's array; for example, three entries
					// with one null leave two.
					List<Transform> v = new List<Transform>(cc._visuals);
					v.RemoveAll(t => t == null);
					cc._visuals = v.ToArray();
				}
			}
		}
		
		return 	go;
	}
	
	private static GameObject AddCarDecoration(string prefabPath, string anchorPath, GameObject go, CarController cc, bool visualsOnly)
	{
		// Returns null if the prefab fails to load; otherwise it returns the instance, even when
		// it had to use the fallback placement below.
		GameObject decoPrefab = Resources.Load<GameObject>(prefabPath);
		
		if(decoPrefab != null)
		{
			GameObject decoGO = Object.Instantiate(decoPrefab);
		
			if(decoGO != null)
			{
				Transform anchorTransform = go.transform.Find(anchorPath);
				
				// Anchor added?
				if(anchorTransform != null)
				{
					Transform t = decoGO.transform;
					t.parent = anchorTransform;
					t.localPosition = Vector3.zero;
				
				}
				else
				{
					Debug.LogWarning("Could not find anchor " + anchorPath + " on " + go.name);
					
					// Without the anchor, the decoration falls back to the car root, 0.05 toward
					// negative z.
					decoGO.transform.parent = go.transform;
					decoGO.transform.localPosition = new Vector3(0f, 0f, -0.05f);
				}
				
				if(!visualsOnly)
				{
					List<Transform> v = new List<Transform>(cc._visuals);
					v.Add(decoGO.transform);
					cc._visuals = v.ToArray();
				}
				
				return decoGO;
			}
		}
		
		return null;
	}
	
	private static void AddWheelsAddOn(AddOnConfig aoc, GameObject go, CarController cc, bool visualsOnly)
	{
		// One prefab yields both the front and back wheel.
		string resPath = "AddOns/" + aoc.AddOnID;		
		GameObject aoPrefab = Resources.Load<GameObject>(resPath);
		
		if(aoPrefab != null)
		{
			GameObject frontGO = Object.Instantiate(aoPrefab);
			GameObject backGO = Object.Instantiate(aoPrefab);
			
			// Check addon prefab load
			if(frontGO != null && backGO != null)
			{
				Transform anchorF = go.transform.Find("Pivot/WheelFront");
				Transform anchorR = go.transform.Find("Pivot/WheelBack");
				
				// Check game object exists
				if(anchorF != null && anchorR != null)
				{
					Transform frontWheel = frontGO.transform, backWheel = backGO.transform;
									
					// Parenting
					frontWheel.parent = anchorF;
					backWheel.parent = anchorR;
					
					// Prefab local params default to zero
					frontWheel.localPosition = Vector3.zero;
					backWheel.localPosition = Vector3.zero;
					// Resetting scale to one makes each wheel take on its anchor's scale.
					frontWheel.localScale = Vector3.one;
					backWheel.localScale = Vector3.one;
					
					if(!visualsOnly)
					{
						frontGO.AddComponent<CarWheel>();
						backGO.AddComponent<CarWheel>();
						
						// If the profile lists more than one wheel add-on, the last one processed
						// owns these references.
						cc._frontWheel = frontWheel;
						cc._backWheel = backWheel;
					}
				}
			}
		}
	}
	
	private static void AddAddOn(AddOnConfig aoc, GameObject go, CarController cc, bool visualsOnly, string anchorPath, Color color, float zOffset)
	{
		string resPath = "Addons/" + aoc.AddOnID;		
		GameObject aoPrefab = Resources.Load<GameObject>(resPath);
		
		if(aoPrefab != null)
		{
			GameObject addOnGO = Object.Instantiate(aoPrefab);
			
			// Check addon prefab load
			if(addOnGO != null)
			{
				// If the anchor is missing, the instance is not parented, yet it is still tinted
				// and added to visuals below.
				Transform anchor = go.transform.Find(anchorPath);
				
				// Check game object exists
				if(anchor != null)
				{
					Transform t = addOnGO.transform;
				
					// Parenting
					t.parent = anchor;
				
					// Prefab local params default to (0, 0, zOffset)
					t.localPosition = new Vector3(0f, 0f, zOffset);
				}
				
				// Sprite coloring
				SpriteRenderer sr = addOnGO.GetComponent<SpriteRenderer>();
				if(sr != null)
				{
					sr.color = color;
				}
			
				if(!visualsOnly)
				{
					List<Transform> v = new List<Transform>(cc._visuals);
					v.Add(addOnGO.transform);
					cc._visuals = v.ToArray();
				}
			}
		}
	}
	
	private static void AddFXAddOn(AddOnConfig aoc, GameObject go, bool visualsOnly, string anchorPath, string instanceName, Vector3 localPos)
	{
		// Effects are never created for visual-only cars, and they are not added to _visuals.
		if(!visualsOnly)
		{
			string resPath = "Addons/" + aoc.AddOnID;		
			GameObject aoPrefab = Resources.Load<GameObject>(resPath);
			
			if(aoPrefab != null)
			{
				GameObject addOnGO = Object.Instantiate(aoPrefab);
				
				// Check addon prefab load
				if(addOnGO != null)
				{
					// Replaces Unity's default clone name with a fixed name.
					addOnGO.name = instanceName;
				
					Transform anchor = go.transform.Find(anchorPath);
					
					// Check game object exists
					if(anchor != null)
					{
						Transform t = addOnGO.transform;
					
						// Parenting
						t.parent = anchor;
					
						// Prefab local params default to zero
						t.localPosition = localPos;
					}
				}
			}
		}
	}
}
