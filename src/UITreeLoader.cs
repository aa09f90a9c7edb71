/*
 * Fetches a JSON description of a node tree through StickersManager and builds that tree under a
 * content node, showing a loader until the data and any requested textures arrive. Load walks the
 * JSON recursively, creating each node through a factory handler keyed by "Type" and then applying
 * shared attributes. Handlers receive this loader and can call PreloadSprite and AddAnimations.
 * CheckLoader runs after the download and on every frame; it removes the loader, shows the content
 * and fires the loaded callback a single time. The content is scaled so that its first child's
 * rect fills this node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ResourceFiles;
using UnityEngine;
using Object = UnityEngine.Object;

public class UITreeLoader : UINode {
	private string m_Url;
	private string m_BaseUrl;
	
	public string Url {
		get {
			return m_Url;
		}
	}
	
	public string BaseUrl {
		get {
			return m_BaseUrl;
		}
	}
	
	public static UITreeLoader Create(UINode _Group, string _ID, Rect _Rect, string _Url, Action<UITreeLoader> _OnLoaded = null, string _BaseUrl = null) {
		var _node = UITools.CreateObject<UITreeLoader>(_Group, _ID);
		_node.Create(_Rect, _Url, _OnLoaded, _BaseUrl);
		return _node;
	}

	private bool m_LoadingFromWeb;
	private int m_LoadingImagesCount;
	private Action<UITreeLoader> m_OnLoaded;
	private UILoader m_Loader;

	private bool m_LoadingError;

	private UINode m_Content;

	/// <summary>
	/// Uses the rect of the first content child, falling back to the content rect when there is no
	/// child.
	/// </summary>
	private Rect InnerContentRect {
		get {
			UINode _node = m_Content.GetChilds().FirstOrDefault();
			if (_node.IsNotNULL())
				return _node.Rect;
			return m_Content.RectInLCS;
		}
	}
	
	/// <summary>
	/// True once the loader is gone (or was never made because the URL was empty), or after an
	/// error.
	/// </summary>
	public bool IsLoaded {
		get {
			return m_Loader.IsNULL() || m_LoadingError;
		}
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New) {
		base.UpdateSizes(_Prev, _New);
		ScaleContentIfNeeded();
	}

	private void Create(Rect _Rect, string _Url, Action<UITreeLoader> _OnLoaded, string _BaseUrl) {
		Create(_Rect);
		// With no URL nothing is fetched and neither the content node nor the loader node is
		// created.
		if (string.IsNullOrEmpty(_Url)) {
			return;
		}

		m_Url = _Url;
		m_OnLoaded = _OnLoaded;
		m_BaseUrl = _BaseUrl;

		m_Content = UINode.Create(this, "content", RectInLCS, false);
		m_Loader = UILoader.Create(this, "loader", RectInLCS, string.Empty, null, null, 0f);

		// Keeps CheckLoader from finishing before the download callback; during Load,
		// PreloadSprite may also raise the image count.
		m_LoadingFromWeb = true;
		StickersManager.LoadSticker(_Url, delegate(Dictionary<string, object> _Data){
			m_LoadingFromWeb = false;
			if (_Data != null)
				Load(m_Content, _Data);
			else
				m_LoadingError = true;
			
			ScaleContentIfNeeded();
			
			// Content stays hidden while images are pending or after an error; CheckLoader shows
			// it again only when there is no error.
			if (m_LoadingImagesCount > 0 || m_LoadingError)
				m_Content.gameObject.SetActive(false);
			
			CheckLoader();
		}, delegate{
			// error
			Print.LogError("[UITreeLoader] Empty json!");
			m_LoadingFromWeb = false;
			m_LoadingError = true;
			CheckLoader();
		});
	}

	/// <summary>
	/// A missing or unknown Type skips that node and its whole subtree. An exception is caught at
	/// the level where it occurs, so it drops the rest of that subtree while sibling subtrees
	/// continue.
	/// </summary>
	private void Load(UINode _Parent, Dictionary<string, object> _Json) {
		try {
			// ReSharper disable once InlineOutVariableDeclaration
			string _type = _Json.GetJson("Type", (string)null);
			if (_type == null)
				return;
			Func<UITreeLoader, UINode, Dictionary<string, object>, UINode> _Handler;
			if (!UITreeLoaderFactoryPrebuild.Factory.TryGetValue(_type, out _Handler))
				return;

			var _newNode = _Handler(this,_Parent, _Json);

			ApplyCommonAttributes(_newNode, _Json);

			List<object> _Children = _Json.GetJson("Children", (List<object>)null);
			if (_Children != null) {
				// Each child must be a dictionary; any other value throws on the cast and ends the
				// loop over this node's children.
				foreach (Dictionary<string, object> _Child in _Children) {
					Load(_newNode, _Child);
				}
			}
		} catch (Exception e) {
			Print.LogError("Exception while parse UINode tree: " + e);
		}
	}

	private void ApplyCommonAttributes(UINode _Node, Dictionary<string, object> _Json) {
		// Shifts the local rect so the pivot lands on the node origin; a pivot of (10,20) gives a
		// rect starting at (-10,-20).
		if (_Json.ContainsKey("Pivot"))
			_Node.RectInLCS = new Rect(-_Json.GetJsonVector2("Pivot"), _Node.Rect.size);

		Dictionary<string, object> transform = _Json.GetJson<Dictionary<string,object>>("Transform");
		if (transform != null) {
			// Only x and y of position and scale come from JSON and z is kept; Angle sets the z
			// rotation, defaulting to 0.
			Vector3 position = _Node.transform.localPosition;
			position = position.SetXY(transform.GetJsonVector2("LocalPosition", position));
			_Node.transform.localPosition = position;

			Vector3 _Scale = _Node.transform.localScale;
			_Scale = _Scale.SetXY(transform.GetJsonVector2("LocalScale", _Scale));
			_Node.transform.localScale = _Scale;

			Vector3 _Angles = _Node.transform.localEulerAngles;
			_Angles = _Angles.SetZ(transform.GetJson("Angle", 0f));
			_Node.transform.localEulerAngles = _Angles;
		}

		// These are always assigned, defaulting to white, 1, Follow and active when keys are
		// absent, so they override whatever the handler set.
		_Node.Color = _Json.GetJsonColor("Color", Color.white);
		_Node.Alpha = _Json.GetJson("Alpha", 1f);
		_Node.OptimizeStrategy = _Json.GetJsonEnum<UIOptimizeStrategy>("OptimizeStrategy", UIOptimizeStrategy.Follow);
		_Node.gameObject.SetActive(_Json.GetJson("Active", true));
	}

	private void CheckLoader() {
		if (!m_LoadingFromWeb && m_LoadingImagesCount <= 0 && m_Loader.IsNotNULL()) {
			if (!m_LoadingError) {
				m_Loader.Remove(-1f);
				m_Content.gameObject.SetActive(true);
			}
			
			// The callback is cleared before it runs, so it fires once even though Update keeps
			// calling CheckLoader; on error it still fires while the loader stays up.
			var _onLoaded = m_OnLoaded;
			m_OnLoaded = null;
			if (_onLoaded != null)
				_onLoaded(this);
		}
	}

	private void ScaleContentIfNeeded() {
		if (m_Content.IsNotNULL()) {
			// A 200-wide node whose first child is 400 wide gets an x scale of 0.5.
			m_Content.transform.localScale = new Vector3(Rect.width / InnerContentRect.width, Rect.height / InnerContentRect.height, 1f);
		}
	}

	/// <summary>
	/// Textures with a local copy are skipped; others count as pending until their load callback
	/// runs.
	/// </summary>
	public void PreloadSprite(string _SpriteName) {
		if ( ResourceManager.instance.HasLocalCopy(_SpriteName) )
			return;
		
		m_LoadingImagesCount++;
		ResourceManager.instance.Load(ResourceFileType.Texture, _SpriteName, false, UISuffixSet.None,
			delegate (IResourceFile t) {
				m_LoadingImagesCount--;
			});
	}

	private readonly Dictionary<UIAnimator, Dictionary<string, UIAnimationClip>> m_Clips = new Dictionary<UIAnimator, Dictionary<string, UIAnimationClip>>();

	public void AddAnimations(UIAnimator _Animator, Dictionary<string, UIAnimationClip> _Animations) {
		// Dictionary.Add throws when the same animator is registered twice.
		m_Clips.Add(_Animator, _Animations);
	}

	/// <summary>
	/// If the animator or clip is missing, _OnFinish runs at once, so the caller always gets a
	/// completion.
	/// </summary>
	public void PlayAnimation(string _AnimatorName, string _ClipName, Action _OnFinish = null) {
		bool t = false;
		var animator = FindView<UIAnimator>(_AnimatorName);
		if (animator.IsNotNULL() && m_Clips.ContainsKey(animator)) {
			var _Clips = m_Clips[animator];
			if (_Clips.ContainsKey(_ClipName)) {
				t = true;
				animator.Play(_Clips[_ClipName], null, _OnFinish);
			}
		}

		if (!t && _OnFinish != null)
			_OnFinish();
	}

	/// <summary>
	/// Plays the clip on every animator that has it, passing _OnFinish to each, so it may run more
	/// than once.
	/// </summary>
	public void PlayAnimation(string _Name, Action _OnFinish = null) {
		bool t = false;
		foreach (KeyValuePair<UIAnimator, Dictionary<string, UIAnimationClip>> _Animator in m_Clips) {
			if (_Animator.Value.ContainsKey(_Name)) {
				t = true;
				_Animator.Key.Play(_Animator.Value[_Name], null, _OnFinish);
			}
		}

		if (!t && _OnFinish != null)
			_OnFinish();
	}

	/// <summary>
	/// The path is resolved relative to the content node's transform.
	/// </summary>
	public T FindView<T>(string _Path) where T : UINode {
		var child = m_Content.transform.Find(_Path);
		return child != null ? child.GetComponent<T>() : null;
	}

	private void Update() {
		CheckLoader();
	}
}
