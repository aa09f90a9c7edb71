/// <summary>
/// Checks on the table's 3D chips.
/// </summary>
public static class ExtentionChip
{
	/// <summary>
	/// A chip that still exists and is out of the store's pool.
	/// </summary>
	public static bool Valid(this Chip _Chip)
	{
		return _Chip != null && !_Chip.InStore;
	}
}
