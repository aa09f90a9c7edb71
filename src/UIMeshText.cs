using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text drawn with 3D glyphs: each symbol of the charset is a prefab (a mesh) loaded from the path
/// the caller gives for it, and the glyphs stand side by side, as wide as their meshes, aligned in
/// the rect. With Fit the row shrinks to fit the rect. Symbols outside the charset are left out.
/// </summary>
public class UIMeshText : UICustomText
{
	#region -------------------------------------------- Fields

	private Dictionary<string, GameObject> m_Prefabs;
	private readonly List<GameObject> m_Glyphs = new List<GameObject>();
	private float m_Spacing;

	#endregion

	#region -------------------------------------------- Constructors

	public static UIMeshText Create(UINode _Group, string _ID, Rect _Rect, string _Text, bool _Fit, TextAnchor _Alignment, Func<string, string> _GetPath, string _Charset, float _Spacing = 0f)
	{
		UIMeshText text = UITools.CreateObject<UIMeshText>(_Group, _ID);
		text.Create(_Rect, _Text, _Fit, _Alignment, _GetPath, _Charset, _Spacing);
		return text;
	}

	#endregion

	#region -------------------------------------------- Size

	/// <summary>
	/// The size _Text takes at scale 1: the glyphs' widths with the spacing, and the tallest glyph.
	/// </summary>
	public UISize CalcSize(string _Text)
	{
		float width = 0f;
		float height = 0f;
		int count = 0;
		if (!string.IsNullOrEmpty(_Text) && m_Prefabs != null)
		{
			foreach (CharHunk hunk in new UIString(_Text))
			{
				GameObject prefab;
				if (!m_Prefabs.TryGetValue(hunk.Hunk, out prefab) || prefab == null)
					continue;
				Vector2 size = GetGlyphSize(prefab);
				width += size.x;
				height = Mathf.Max(height, size.y);
				count++;
			}
		}
		if (count > 1)
			width += m_Spacing * (count - 1);
		return new UISize(width, height);
	}

	#endregion

	#region -------------------------------------------- UICustomText

	protected override void UpdateText()
	{
		foreach (GameObject glyph in m_Glyphs)
			if (glyph != null)
				Destroy(glyph);
		m_Glyphs.Clear();

		if (string.IsNullOrEmpty(Text) || m_Prefabs == null)
			return;

		foreach (CharHunk hunk in RenderedText)
		{
			GameObject prefab;
			if (!m_Prefabs.TryGetValue(hunk.Hunk, out prefab) || prefab == null)
				continue;
			GameObject glyph = Instantiate(prefab);
			glyph.name = hunk.Hunk;
			glyph.SetLayer(gameObject.layer, true);
			glyph.transform.parent = transform;
			glyph.transform.localRotation = Quaternion.identity;
			m_Glyphs.Add(glyph);
		}
	}

	protected override void AlignText()
	{
		if (m_Glyphs.Count == 0)
			return;

		UISize size = CalcSize(Text);
		float scale = 1f;
		if (Fit && size.width > 0f && size.height > 0f && RectInLCS.width > 0f && RectInLCS.height > 0f)
			scale = Mathf.Min(1f, RectInLCS.width / size.width, RectInLCS.height / size.height);

		Vector2 pivot = Alignment.GetPivot();
		float x = RectInLCS.x + (RectInLCS.width - size.width * scale) * pivot.x;
		float y = RectInLCS.y + (RectInLCS.height - size.height * scale) * pivot.y + size.height * scale / 2f;

		foreach (GameObject glyph in m_Glyphs)
		{
			GameObject prefab;
			m_Prefabs.TryGetValue(glyph.name, out prefab);
			Vector2 glyphSize = GetGlyphSize(prefab);
			glyph.transform.localScale = prefab.transform.localScale * scale;
			glyph.transform.localPosition = new Vector3(x + glyphSize.x * scale / 2f, y, prefab.transform.localPosition.z);
			x += (glyphSize.x + m_Spacing) * scale;
		}
	}

	#endregion

	#region -------------------------------------------- Internal

	private void Create(Rect _Rect, string _Text, bool _Fit, TextAnchor _Alignment, Func<string, string> _GetPath, string _Charset, float _Spacing)
	{
		m_Spacing = _Spacing;
		m_Prefabs = new Dictionary<string, GameObject>();
		if (_GetPath != null && !string.IsNullOrEmpty(_Charset))
		{
			foreach (CharHunk hunk in new UIString(_Charset))
			{
				string path = _GetPath(hunk.Hunk);
				GameObject prefab = string.IsNullOrEmpty(path) ? null : ResourceManager.Load<GameObject>(path, true);
				if (prefab == null)
					Print.LogWarning("No glyph for '" + hunk.Hunk + "' at " + path);
				m_Prefabs[hunk.Hunk] = prefab;
			}
		}
		Create(_Rect, _Text, _Fit, _Alignment);
	}

	/// <summary>
	/// A glyph is as large as its mesh, scaled as the prefab is.
	/// </summary>
	private static Vector2 GetGlyphSize(GameObject _Prefab)
	{
		if (_Prefab == null)
			return Vector2.zero;
		MeshFilter filter = _Prefab.GetComponentInChildren<MeshFilter>();
		if (filter == null || filter.sharedMesh == null)
			return Vector2.zero;
		Vector3 size = filter.sharedMesh.bounds.size;
		Vector3 scale = _Prefab.transform.localScale;
		return new Vector2(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y));
	}

	protected override void DoDestroy()
	{
		foreach (GameObject glyph in m_Glyphs)
			if (glyph != null)
				Destroy(glyph);
		m_Glyphs.Clear();
		base.DoDestroy();
	}

	#endregion
}
