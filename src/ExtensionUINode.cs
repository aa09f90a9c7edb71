/// <summary>
/// Null and identity checks that treat a destroyed engine object (a node whose GameObject was
/// destroyed) as null, the way the engine's own comparison does; other objects compare by
/// reference.
/// </summary>
public static partial class ExtensionUINode
{
	public static bool IsNULL<T>(this T _Object)
	{
		UnityEngine.Object engineObject = _Object as UnityEngine.Object;
		bool isNull = engineObject is null ? _Object == null : engineObject == null;
		ConsultNode(engineObject, ref isNull);
		return isNull;
	}

	/// <summary>
	/// A live UI node may ask to count as null already (IsNeedToBeNULL); the part that knows nodes
	/// fills this in.
	/// </summary>
	static partial void ConsultNode(UnityEngine.Object _Object, ref bool _IsNull);

	public static bool IsNotNULL<T>(this T _Object)
	{
		return !IsNULL(_Object);
	}

	public static bool IsEqual(this object _Object, object _Other)
	{
		bool isNull = IsNULL(_Object);
		if (isNull || IsNULL(_Other))
			return isNull && IsNULL(_Other);

		return ReferenceEquals(_Object, _Other);
	}

	public static bool IsNotEqual(this object _Object, object _Other)
	{
		return !IsEqual(_Object, _Other);
	}
}
