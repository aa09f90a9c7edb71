/// <summary>
/// Two nullable settings, a weight and a big flag, either possibly unset.
/// </summary>
public struct NewsFeedCategoryDesc
{
	public int?		Weight	{get; set;}
	public bool?	IsBig	{get; set;}
}
