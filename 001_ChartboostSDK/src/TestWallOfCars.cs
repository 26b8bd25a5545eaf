/*
 * Test behaviour that writes 1600 thumbnails of randomly assembled cars to /tmp. Awake initializes
 * the database manager, so the body and add-on databases are ready when Start launches the
 * screenshot coroutine. Each car gets a random ranked body and, for each add-on category, a random
 * add-on that the body accepts. The coroutine then waits frame by frame until the thumbnail's PNG
 * save callback reports completion before it builds the next car.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestWallOfCars : MonoBehaviour 
{
	private CameraGUI _camera;
	private string basePath = "/tmp/";
	public CarThumbnailGenerator _thumbnailGenerator;
	//---------------------------------------------------------------------
	// Properties
	//---------------------------------------------------------------------
	protected CameraGUI Camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = PrefabSingleton<CameraGUI>.Instance;
			}
			return _camera;            
		}
	}

	protected Rect ViewRect()
	{
	    Rect rect = new Rect(
	        -Camera.HalfScreenWidth,
	        -Camera.HalfScreenHeight,
	        Camera.ScreenWidth,
	        Camera.ScreenHeight);
	    return rect;
	}
	
	private string GetPath(CarProfile car)
	{
		return basePath + "/" + car.GetBodyConfig().BodyID + ".png";
	}
	
	private static AddOnConfig SelectAddOn(AddOnCategory category, BodyConfig bc)
	{
        List<AddOnConfig> configs = Databases.AddOnDB.GetConfigsByCategory(category);
        // Drops add-ons with a non-empty allowed list that lacks this body, and add-ons whose
        // unallowed list names this body.
        configs.RemoveAll(aoc => (aoc.AllowedBodyIDs.Count != 0 && !aoc.AllowedBodyIDs.Contains(bc.BodyID))
                                    || aoc.UnallowedBodyIDs.Contains(bc.BodyID)
            );
        // When no add-on is eligible, the method returns AddOnConfig.Invalid, which the caller
        // detects by ID and skips.
        if (configs.Count == 0) return AddOnConfig.Invalid;
        return configs[Random.Range(0, configs.Count)];
	}
	
	private CarProfile MakeRandomCar()
	{
		List<BodyConfig> bodyConfigs = Databases.BodyDB.GetConfigsRanked();
		List<string> addOnIDs = new List<string>();
		// Needs at least one ranked body config; with none, Random.Range(0, 0) returns 0, and
		// indexing the empty list throws.
		BodyConfig bodyConfig = bodyConfigs[Random.Range(0, bodyConfigs.Count)];
		var decal = SelectAddOn(AddOnCategory.decal, bodyConfig);
		if (decal.AddOnID != AddOnConfig.Invalid.AddOnID) addOnIDs.Add(decal.AddOnID);
		
		var engine = SelectAddOn(AddOnCategory.engine, bodyConfig);
		if (engine.AddOnID != AddOnConfig.Invalid.AddOnID) addOnIDs.Add(engine.AddOnID);

		var spoiler = SelectAddOn(AddOnCategory.spoiler, bodyConfig);
		if (spoiler.AddOnID != AddOnConfig.Invalid.AddOnID) addOnIDs.Add(spoiler.AddOnID);
		
		var trail = SelectAddOn(AddOnCategory.trailFX, bodyConfig);
		if (trail.AddOnID != AddOnConfig.Invalid.AddOnID) addOnIDs.Add(trail.AddOnID);
		
		var boost = SelectAddOn(AddOnCategory.boostFX, bodyConfig);
		if (boost.AddOnID != AddOnConfig.Invalid.AddOnID) addOnIDs.Add(boost.AddOnID);
		

		var wheel = SelectAddOn(AddOnCategory.wheel, bodyConfig);
		if (wheel.AddOnID != AddOnConfig.Invalid.AddOnID) addOnIDs.Add(wheel.AddOnID);
		

		return CarProfileFactory.CreateBasedOnConfigIDs(bodyConfig.BodyID, addOnIDs, false);
	}

	void Awake()
	{
		AutoSingleton<DatabaseManager>.Instance.Initialize();
	}
	
	void Start()
	{
		
		StartCoroutine(ScreenshotCR());
	}
	
	public static string GetPath(string filename)
	{
      return "/tmp/" + filename;		
	}

    private IEnumerator ScreenshotCR()
    {
        const int count = 1600;
        for (int i = 0; i < count; ++i)
        {
            CarProfile c = MakeRandomCar();
            string filename = GetPath("wall_" + i + ".png");
            // The flag is declared inside the loop, so each lambda sets the flag for its own
            // iteration.
            bool ok = false;
            Debug.Log("Generating " + filename + "...");
            _thumbnailGenerator.CreateCarThumbnail(c, (tex) =>
            {
                tex.SaveToPNG(filename, (file) => { ok = true; });
            });
            
            Debug.Log("waiting...");
            // The loop moves on only after the save callback fires, so cars are processed one at a
            // time.
            while (!ok)
                yield return null;
            Debug.Log("Done.");
        }
    }

    private IEnumerator ZoomOutCR()
    {
        float startSize = 2.5f;
        Camera.camera.orthographicSize = startSize;
        yield return new WaitForSeconds(2);
        float timeStart = Time.time;
        while (true)
        {
            // The size grows by 5 units per second after the wait: 3 seconds in, it is 2.5 + 15 =
            // 17.5, and the loop never ends on its own.
            Camera.camera.orthographicSize = startSize + (Time.time- timeStart) * 5;
            yield return null;
        }
    }
}
