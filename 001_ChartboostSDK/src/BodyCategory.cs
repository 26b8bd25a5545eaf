/// <summary>
/// Body categories with invalid pinned at -1, so drag is 0 and the trailing count equals 10, the
/// number of categories before it.
/// </summary>
public enum BodyCategory
{
    invalid = -1,
    drag,
    garage,
    muscle,
    novelty,
    prestige,
    racing,
    street,
    truck,
    rally,
    specialEdition,

    count
}
