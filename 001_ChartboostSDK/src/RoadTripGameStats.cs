/*
 * Gathers one run's statistics from game events and frame updates: distance, real-time duration,
 * loot totals, stunt counts, slams and mine explosions. Setup binds the car and clears every
 * counter. OnEnable and OnDisable attach and detach the event handlers. The game-over event
 * freezes distance and time, and the manager's HUD and end-run screens read these values.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadTripGameStats : MonoBehaviour {
    private CarController _carController;
    private bool _gameOver = false;

    public int Distance { get; private set; }
    public Dictionary<string, int> Loot { get; private set; }
    public float TimeS { get; private set; }
    public Dictionary<StuntEvent, int> Stunts { get; private set; }
    public int SlamCount { get; private set; }
    public List<StuntEvent> LandingEvents { get; private set; }
    public int MineExplosionCount { get; private set; }
    public int BestStuntScore { get; private set; }

    public void Setup(CarController carController) {
        _carController = carController;
        Loot = new Dictionary<string, int>();
        Stunts = new Dictionary<StuntEvent, int>();
        LandingEvents = new List<StuntEvent>();
        TimeS = 0f;
        Distance = 0;
        SlamCount = 0;
        MineExplosionCount = 0;
        BestStuntScore = 0;
        _gameOver = false;
    }

    /// <summary>
    /// Loot ids never picked up report 0.
    /// </summary>
    public int GetAmount(string lootId) {
        if(Loot.ContainsKey(lootId)) {
            return Loot[lootId];
        }
        return 0;
    }

    private void OnEnable() {
        GameEvents.PickupEvent += OnPickup;
        GameEvents.EntityMessageEvent += OnEntityMessage;
        GameEvents.GameOverEvent += OnGameOver;
    }

    private void OnDisable() {
        GameEvents.PickupEvent -= OnPickup;
        GameEvents.EntityMessageEvent -= OnEntityMessage;
        GameEvents.GameOverEvent -= OnGameOver;
    }

    private void OnGameOver(RoadTripGameStats stats, GameSetup setup) {
        _gameOver = true;
    }

    private void OnEntityMessage(EntityMessage message) {
        if(message is EMCarLandingStunt) {
            EMCarLandingStunt landingStunt = (message as EMCarLandingStunt);
            // BestStuntScore is the largest number of stunt events in one landing, not a points
            // total: a landing with 3 events raises a best of 2 to 3.
            if(landingStunt.StuntEvents.Count > BestStuntScore) { BestStuntScore = landingStunt.StuntEvents.Count; }
            StuntEvent[] stuntEvents = landingStunt.StuntEvents.ToArray();
            if(stuntEvents != null) {
                for(int i = 0; i < stuntEvents.Length; ++i) {
                    StuntEvent stuntEvent = stuntEvents[i];
                    // Every event of a landing is tallied per stunt type, and only the landing's
                    // last event is appended to LandingEvents.
                    if(!Stunts.ContainsKey(stuntEvent)) { Stunts[stuntEvent] = 0; }
                    Stunts[stuntEvent]++;
                }
                StuntEvent lastEvent = stuntEvents[stuntEvents.Length - 1];
                LandingEvents.Add(lastEvent);
            }
        } else if(message is EMCarSlamStateChange) {
            EMCarSlamStateChange slamChange = (message as EMCarSlamStateChange);
            // A slam counts once, when it stops.
            if(slamChange.State == SlamState.stop) {
                SlamCount++;
                GameEvents.OnGameStatsSlamUpdate(SlamCount);
            }
        } else if(message is EMCarMineExplosion) {
            EMCarMineExplosion mineExplosion = message as EMCarMineExplosion;
            if(mineExplosion.Trigger) {
                MineExplosionCount++;
                GameEvents.OnGameStatsMineExplosionUpdate(MineExplosionCount);
            }
        }
    }

    /// <summary>
    /// Scans LandingEvents for an unbroken run of the given stunt, resetting the run on any other
    /// stunt. With target 3, the list A, A, B, A, A, A is true at the sixth entry, while A, A, B,
    /// A, A is false.
    /// </summary>
    private bool HasDoneConsecutiveStunts(StuntEvent stunt, int consecutiveTargetCount) {
        int consecutiveCount = 0;
        foreach(StuntEvent landedStunt in LandingEvents) {
            if(landedStunt == stunt) {
                consecutiveCount++;
                if(consecutiveCount == consecutiveTargetCount) {
                    return true;
                }
            } else {
                consecutiveCount = 0;
            }
        }
        return false;
    }

    private void OnPickup(Pickup pickup, LootItemAmount loot) {
        if(Loot.ContainsKey(loot.LootItem.Id)) {
            Loot[loot.LootItem.Id] += loot.Amount;
        } else {
            Loot.Add(loot.LootItem.Id, loot.Amount);
        }
        // Broadcasts the item's new running total, not the amount just picked up.
        GameEvents.OnGameStatsLootUpdate(loot.LootItem.Id, Loot[loot.LootItem.Id]);
    }

    private void Update() {
        if(_carController != null && !_gameOver) {
            // Distance is the car's x rounded to the nearest integer and only ever grows, so
            // backing up never lowers it. x = 41.6 gives 42, and a message is sent only when the
            // distance reaches a new maximum.
            int newDistance = Mathf.RoundToInt(_carController.Position.x);
            if (newDistance > Distance) {
                Distance = newDistance;
                GameEvents.OnEntityMessage(new EMCarDistance(_carController, null, Distance, _carController.Input.InputOnce));
            }
            if(!_carController.IsCrashed() && _carController.IsStarted() && Time.timeScale > 0f) {
                // deltaTime is scaled, so dividing by timeScale gives real seconds: at scale 2 a
                // 1/60 s frame reports 1/30 and adds 1/60. The timeScale check also skips paused
                // frames and keeps the division off zero.
                TimeS += Time.deltaTime / Time.timeScale;
            }
        }
    }
}
