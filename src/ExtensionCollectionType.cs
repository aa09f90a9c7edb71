using UnityEngine;

/// <summary>
/// Names and looks of the card collection kinds (bronze, silver, gold): the kind's name from the
/// language sheet, short or full, and the styles of its icon, card and wreath. A kind outside the
/// three gets UIStyle.none.
/// </summary>
public static class ExtensionCollectionType
{
	public static string GetTypeName(this CollectionType _Type, bool _Full)
	{
		string name = _Type.ToString();
		string title = name.Substring(0, 1) + name.Substring(1).ToLowerInvariant();
		return _Full
			? Language.Get("COLLECTION_TYPE_FULL_" + name, false, title + " collection")
			: Language.Get("COLLECTION_TYPE_" + name, false, title);
	}

	public static UIStyle GetIconStyle(this CollectionType _Type)
	{
		return GetStyle("profile_collection_", _Type);
	}

	public static UIStyle GetCardStyle(this CollectionType _Type)
	{
		return GetStyle("collection_card_", _Type);
	}

	public static UIStyle GetWreathStyle(this CollectionType _Type)
	{
		return GetStyle("collection_wreath_", _Type);
	}

	private static UIStyle GetStyle(string _Prefix, CollectionType _Type)
	{
		switch (_Type)
		{
			case CollectionType.BRONZE:
			case CollectionType.SILVER:
			case CollectionType.GOLD:
				return UIRender.GetStyle(_Prefix + _Type.ToString().ToLowerInvariant());
		}
		return UIStyle.none;
	}
}
