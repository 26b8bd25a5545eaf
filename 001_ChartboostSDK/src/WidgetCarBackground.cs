/*
 * Picks a background material and a tint color for each body category of car widgets, reading both
 * maps as JSON from the key-value database. Each map is parsed into a static dictionary on the
 * first call with a non-null car and is reused afterwards, so later changes to the stored JSON are
 * not seen. Create builds a game object and adds the widget, then Setup attaches the chosen
 * material as a solid background.
 */
using UnityEngine;
using P31RestKit;

using System;
using System.Collections;
using System.Collections.Generic;

public class WidgetCarBackground:MetroWidget
{	
	private const string DEFAULT_BACKGROUND = "menuForest";
	private const float CAR_FRAME_PADDING = 0.3f;
	
	public WidgetCarBackground()
	{
	}

	private static Color DEFAULT_BACKGROUND_COLOR = Color.white;
	
	/// <summary>
	/// Lazily filled caches shared by all instances. A null field means the map has not been loaded
	/// yet.
	/// </summary>
	private static	Dictionary<BodyCategory, string> _carBackgrounds;
	private static	Dictionary<BodyCategory, Color> _carBackgroundColors;
	/// <summary>
	/// Returns the resource name for the car's category. A null car, or a category absent from the
	/// map, falls back to DEFAULT_BACKGROUND.
	/// </summary>
	private static string GetCarBackground(CarProfile car)
	{
		if (car != null)
		{
			BodyCategory category = car.GetBodyConfig().Category;
			
			if (_carBackgrounds == null)
			{
				_carBackgrounds = new Dictionary<BodyCategory, string>();
				
				// If the key is missing, "{}" is parsed, so the cache stays empty and every car
				// gets the default.
				Hashtable json = Databases.KeyValueDB.Get<string>(KeyValues.CAR_INFO_BACKGROUNDS, "{}").hashtableFromJson();					
				
				foreach(string key in json.Keys)
				{
					// A key that is not a BodyCategory name parses as invalid and is skipped.
					BodyCategory bodyCategory = EnumUtil.Parse(key, BodyCategory.invalid);
					// Values that are not strings become null here and are dropped by the check
					// below.
					string background = json[key] as string;
					
					if (bodyCategory != BodyCategory.invalid &&
						!String.IsNullOrEmpty(background))
					{
						_carBackgrounds.Add(bodyCategory, background);
					}
				}
			}
		
			return _carBackgrounds.ContainsKey(category)? _carBackgrounds[category] : DEFAULT_BACKGROUND;
		}
		else
		{
			return DEFAULT_BACKGROUND;
		}
	}
	
	public static Color GetCarBackgroundColor(CarProfile car)
	{
		if (car != null)
		{
			BodyCategory category = car.GetBodyConfig().Category;

			if (_carBackgroundColors == null)
			{
				_carBackgroundColors = new Dictionary<BodyCategory, Color>();
				
				Hashtable json = Databases.KeyValueDB.Get<string>(KeyValues.CAR_INFO_BACKGROUND_COLORS, "{}").hashtableFromJson();					
				
				foreach(string key in json.Keys)
				{
					BodyCategory bodyCategory = EnumUtil.Parse(key, BodyCategory.invalid);
					string colorHex = json[key] as string;

					if (bodyCategory != BodyCategory.invalid &&
					    !String.IsNullOrEmpty(colorHex))
					{
						// Hex strings are converted once at load, so later lookups return the
						// cached Color.
						_carBackgroundColors.Add(bodyCategory, ColorUtil.FromHex(colorHex));
					}
				}
			}
			
			return _carBackgroundColors.ContainsKey(category)? _carBackgroundColors[category] : DEFAULT_BACKGROUND_COLOR;
		}
		else
		{
			return DEFAULT_BACKGROUND_COLOR;
		}
	}
	
	public static MetroWidget Create(CarProfile car)
	{
		GameObject go = new GameObject("WidgetCarBackground");
		return go.AddComponent<WidgetCarBackground>().Setup(car);
	}
	
	private WidgetCarBackground Setup(CarProfile car)
	{
		// If nothing loads under that name, or the asset is not a Material, no background is added
		// at all.
		Material backgroundMaterial = Resources.Load(GetCarBackground(car)) as Material;
		if (backgroundMaterial != null)
		{
			MetroBackgroundSolid background = AddBackground(new MetroBackgroundSolid(Color.white));
			background.SetMaterial(backgroundMaterial);
		}

		return this;
	}
}
