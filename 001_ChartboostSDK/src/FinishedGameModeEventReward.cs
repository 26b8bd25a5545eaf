/// <summary>
/// Read-only reward data for a finished event. It holds three string children, registered under
/// Title, Message and Reward, which each start empty, and its properties return each child's
/// current value.
/// </summary>
public class FinishedGameModeEventReward : CustomDataNode<FinishedGameModeEventReward>
{
    private readonly StringDataNode _title;
    private readonly StringDataNode _message;
    private readonly StringDataNode _reward;

    public FinishedGameModeEventReward() : base(true)
    {
        _title = this.AddChild<StringDataNode>("Title", new StringDataNode(string.Empty));
        _message = this.AddChild<StringDataNode>("Message", new StringDataNode(string.Empty));
        _reward = this.AddChild<StringDataNode>("Reward", new StringDataNode(string.Empty));
    }

    public string Title { get { return _title.Value; } }

    public string Message { get { return _message.Value; } }

    public string Reward { get { return _reward.Value; } }
}
