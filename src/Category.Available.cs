/// <summary>
/// Whether the account may play a category.
/// </summary>
public abstract partial class Category
{
	/// <summary>
	/// The account's balance reaches the category's minimum.
	/// </summary>
	public bool Available
	{
		get { return Account.instance.Info != null && Account.instance.Info.RealAmount >= MinBalance; }
	}
}
