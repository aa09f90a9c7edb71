/// <summary>
/// Null checks of UI nodes: a node still alive counts as null once it says it needs to be
/// (UINode.IsNeedToBeNULL, as a page removed on disable does), so callbacks that outlive it stop
/// at their IsNULL checks.
/// </summary>
public static partial class ExtensionUINode
{
	static partial void ConsultNode(UnityEngine.Object _Object, ref bool _IsNull)
	{
		UINode node = _Object as UINode;
		if (!_IsNull && node is object && node.IsNeedToBeNULL())
			_IsNull = true;
	}
}
