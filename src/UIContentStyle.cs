/// <summary>
/// UI content styles: modal, news feed or table.
/// </summary>
public enum UIContentStyle
{
    Modal,
    NewsFeed,
    Table
}
