using UnityEngine;

/// <summary>
/// A node that shows a 3D model (an effect or an animated prefab) loaded from Resources. The model is
/// instantiated as a child of the node, placed at the centre of the node's rect plus an offset, with
/// the given rotation and scale, and lives and dies with the node.
/// </summary>
public class UIModel : UINode
{
	#region -------------------------------------------- Constructors

	public static UIModel Create(UINode _Group, string _ID, Rect _Rect, string _Path, Vector2 _Offset)
	{
		UIModel m = UITools.CreateObject<UIModel>(_Group, _ID);
		m.Create(_Rect, _Path, _Offset, null, null);
		return m;
	}

	public static UIModel Create(UINode _Group, string _ID, Rect _Rect, string _Path, Quaternion _Rotation, Vector3 _Scale)
	{
		UIModel m = UITools.CreateObject<UIModel>(_Group, _ID);
		m.Create(_Rect, _Path, null, _Rotation, _Scale);
		return m;
	}

	#endregion

	#region -------------------------------------------- Properties

	/// <summary>
	/// The instantiated model, or null when the prefab could not be loaded.
	/// </summary>
	public GameObject Model { get; private set; }

	public string Path { get; private set; }

	#endregion

	#region -------------------------------------------- Internal

	protected void Create(Rect _Rect, string _Path, Vector2? _Offset, Quaternion? _Rotation, Vector3? _Scale)
	{
		base.Create(_Rect);
		Path = _Path;

		GameObject prefab = ResourceManager.Load<GameObject>(_Path, true);
		if (prefab == null)
		{
			Print.LogError("Couldn't load model: " + _Path);
			return;
		}

		Model = Object.Instantiate<GameObject>(prefab);
		Model.name = prefab.name;
		Model.SetLayer(gameObject.layer, true);

		Vector2 offset = _Offset ?? Vector2.zero;
		Transform model = Model.transform;
		model.parent = transform;
		model.localPosition = new Vector3(_Rect.width / 2f + offset.x, _Rect.height / 2f + offset.y, model.localPosition.z);
		if (_Rotation.HasValue)
			model.localRotation = _Rotation.Value;
		if (_Scale.HasValue)
			model.localScale = _Scale.Value;
	}

	protected override void DoDestroy()
	{
		if (Model != null)
			Object.Destroy(Model);
		Model = null;
		base.DoDestroy();
	}

	#endregion
}
