/// <summary>
/// Two outcomes for a mail message: taken at 0, dismissed at 1.
/// </summary>
public enum MailMessageAction
{
    taken,
    dismissed,
}
