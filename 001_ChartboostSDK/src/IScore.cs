/// <summary>
/// Exposes an integer score through GetScoreValue for any scored type.
/// </summary>
public interface IScore
{
    int GetScoreValue();
}
