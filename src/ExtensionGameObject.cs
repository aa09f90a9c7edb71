using UnityEngine;

public static class ExtensionGameObject
{
	/// <summary>
	/// Sets the layer of the object, and with _Recursive of everything under it.
	/// </summary>
	public static void SetLayer(this GameObject _GameObject, int _Layer, bool _Recursive = false)
	{
		if (_GameObject == null)
		{
			return;
		}

		_GameObject.layer = _Layer;

		if (_Recursive)
		{
			Transform transform = _GameObject.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				SetLayer(transform.GetChild(i).gameObject, _Layer, true);
			}
		}
	}
}
