/*
 * Holds the run limits and terrain tuning for a game mode, read from a JSON hashtable by
 * FromJsonData. A Distance or Time of zero or below turns that limit off, and the default is -1.
 * GetTimeLeft, HasReachConditionsLimit and CheckRunValidity all test for this with a
 * greater-than-zero check. CreateLocation picks one of the listed location names at random, or a
 * random location when none are listed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameModeConditions
{
    public GameModeConditions()
    {
        Locations = new ArrayList();
        PickupSequences = new List<string>();
        Distance = -1;
        Time = -1;
    }

    public ArrayList Locations { get; private set; }
    public List<string> PickupSequences { get; private set; }

    public int Distance { get; private set; }
    public int Time { get; private set; }

    public float HillsAmplitudeFactor { get; private set; }

    public float SlopeFactor { get; private set; }

    public float FlatSectionWidth { get; private set; }

    public bool UseRoadSigns { get; private set; }

    public static GameModeConditions FromJsonData(Hashtable data)
    {
        GameModeConditions cond = new GameModeConditions();
        cond.Locations = data.ExtractArrayList("Location", new ArrayList());
        cond.PickupSequences = new List<string>();

        ArrayList sequences = data.ExtractArrayList("PickupSequences", new ArrayList());
        foreach (var item in sequences)
        {
            // Items that are not strings are added as null.
            cond.PickupSequences.Add(item as string);
        }

        cond.Distance = data.ExtractInt("Distance", -1);
        cond.Time = data.ExtractInt("Time", -1);
        // Missing keys fall back to 1, 1 and 200, while the constructor leaves these three factors
        // at 0.
        cond.HillsAmplitudeFactor = data.ExtractFloat("HillsAmplitudeFactor", 1);
        cond.SlopeFactor = data.ExtractFloat("SlopeFactor", 1);
        cond.FlatSectionWidth = data.ExtractFloat("FlatSectionWidth", 200);
        cond.UseRoadSigns = data.ExtractBool("UseRoadSigns", false);
        return cond;
    }

    public Location CreateLocation()
    {
        if (Locations.Count == 0) return LocationFactory.CreateRandom();

        // Unity's integer Random.Range excludes its upper bound, so the index stays within 0 to
        // Count - 1.
        return LocationFactory.Create(Locations[UnityEngine.Random.Range(0, Locations.Count)] as string);
    }

    public float GetTimeLeft(float elapsedTime)
    {
        if (Time > 0)
        {
            return Mathf.Max(Time - elapsedTime, 0);
        }

        return 0;
    }

    public bool HasReachConditionsLimit(int distance, float seconds)
    {
        // Both limits are strict: with Distance 1000, a distance of 1000 has not reached it, but
        // 1001 has.
        bool hasReachDistanceLimit = Distance > 0 && distance > Distance;
        bool hasReachTimeLimit = Time > 0 && seconds > Time;

        return hasReachDistanceLimit || hasReachTimeLimit;
    }

    public bool CheckRunValidity(int distance, float seconds)
    {
        return Distance <= 0 || distance > Distance;
    }
}
