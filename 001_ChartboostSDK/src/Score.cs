/// <summary>
/// A plain score value.
/// </summary>
public class Score : IScore
{
	private readonly int _value;

	public Score(int value)
	{
		_value = value;
	}

	public int GetScoreValue()
	{
		return _value;
	}
}
