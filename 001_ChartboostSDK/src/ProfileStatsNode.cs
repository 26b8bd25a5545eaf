using System.Collections.Generic;

///
/// Tracks global player stats (both local and remote) that must persist through time.
///  
public class ProfileStatsNode : CustomDataNode<ProfileStatsNode>
{
    private readonly IntDataNode _carSoldCount;
    private readonly IntDataNode _carFusedCount;

    public ProfileStatsNode() : base(true)
    {
        _carSoldCount = AddChild("CarSoldCount", new IntDataNode(0, true));
        _carFusedCount = AddChild("CarFusedCount", new IntDataNode(0, true));

        // The handlers are subscribed here and are never unsubscribed, so every
        // instance built keeps counting.
        GameEvents.CarSoldEvent += OnCarSold;
        GameEvents.CarFusedEvent += OnCarFused;
    }

    public IntDataNode CarSoldCount
    {
        get { return _carSoldCount; }
    }

    public IntDataNode CarFusedCount
    {
        get { return _carFusedCount; }
    }

    void OnCarSold(LootItemAmount income, CarProfile car)
    {
        _carSoldCount.Value++;
    }

    void OnCarFused(LootItemAmount price, CarProfile baseCar, List<CarProfile> fusedCars,
        int levelBefore, float ratingBefore)
    {
        // A single fusion can consume several cars, so this adds one per consumed car and not one
        // per event.
        _carFusedCount.Value += fusedCars.Count;
    }
}
