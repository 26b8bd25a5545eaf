/// <summary>
/// Where a run's replay is: its id in the replay store, or a URL.
/// </summary>
public class ReplayInfo : CustomDataNode<ReplayInfo>
{
	private readonly StringDataNode _id;
	private readonly StringDataNode _url;

	public ReplayInfo() : this(string.Empty)
	{
	}

	public ReplayInfo(string id) : base(false)
	{
		_id = AddChild("Id", new StringDataNode(id, false));
		_url = AddChild("URL", new StringDataNode(string.Empty, false));
	}

	public string Id
	{
		get { return _id.Value; }
		set { _id.Value = value; }
	}

	public string URL { get { return _url.Value; } }
}
