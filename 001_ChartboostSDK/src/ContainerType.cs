/// <summary>
/// Container kinds with none pinned at -1, so bronze is 0 and truck is 11.
/// </summary>
public enum ContainerType
{
    none = -1,
    bronze,
    diamond,
    gold,
    silver,
    wood,
    drag,
    muscle,
    novelty,
    prestige,
    racing,
    street,
    truck,
}
