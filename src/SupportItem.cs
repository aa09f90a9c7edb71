/// <summary>
/// Holds one support article as read-only data: its id, its title, an optional body text, and three
/// flags for whether sending, a message and a screenshot are allowed.
/// </summary>
public class SupportItem
{
    public readonly string Id;
    public readonly string Title;
    public readonly string Body;
    public readonly bool AllowSend;
    public readonly bool AllowMessage;
    public readonly bool AllowScreenshot;

    public SupportItem(string _Id, string _Title, string _Body,
        bool _AllowSend, bool _AllowMessage, bool _AllowScreenshot)
    {
        Id = _Id;
        Title = _Title;
        Body = _Body;
        AllowSend = _AllowSend;
        AllowMessage = _AllowMessage;
        AllowScreenshot = _AllowScreenshot;
    }

    public bool HasDescription
    {
        get
        {
            // A null body and an empty body both count as no description.
            return !string.IsNullOrEmpty(Body);
        }
    }
}
