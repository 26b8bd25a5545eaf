/// <summary>
/// A user of a social platform.
/// </summary>
public class User
{
	public User(string id)
	{
		Id = id;
	}

	public string Id { get; private set; }
}
