using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Takes screenshots of what the cameras draw: the whole screen into a render texture (optionally
/// scaled down), or a region or a node's rect read back into a texture. A capture runs at the end of
/// a frame, after an optional delay, with callbacks around it so a caller can hide itself from the
/// shot.
/// </summary>
public class ScreenshotManager : MonoBehaviour
{
	private static ScreenshotManager m_Instance;

	public static ScreenshotManager Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = PluginUtility.CreateSinglton<ScreenshotManager>();
			return m_Instance;
		}
	}

	private void Awake()
	{
		m_Instance = this;
	}

	public void Init()
	{
		// The instance is made by the accessor; nothing else is needed before the first capture.
	}

	/// <summary>
	/// The scale of a capture downsampled _Level times by two; 0 keeps the full size.
	/// </summary>
	public float CalcDownsampleTextureScale(int _Level)
	{
		return 1f / (1 << Mathf.Max(0, _Level));
	}

	/// <summary>
	/// Captures the screen at downsampleTextureScale after _Delay seconds; _Before and _After run around the capture.
	/// With _WithoutUI the UI cameras (those rendering no 3D scene, orthographic) are left out.
	/// _Failed runs when there is no camera; a shot with no camera left to draw is blank, as the screen would be.
	/// </summary>
	public void TakeScreenshot(Action<RenderTexture> _Done, Action _Before = null, Action _After = null, float downsampleTextureScale = 1f, float _Delay = 0f, bool _WithoutUI = false, Camera[] _Cameras = null, Action _Failed = null)
	{
		StartCoroutine(CaptureRoutine(_Done, _Before, _After, downsampleTextureScale, _Delay, _WithoutUI, _Cameras, _Failed));
	}

	/// <summary>
	/// Captures the screen region (in screen units) into a texture; _Pivot is the point the shot is
	/// shown growing from when _Show is set.
	/// </summary>
	public void TakeRegionScreenshot(Rect _Region, Vector2 _Pivot, bool _WithoutUI, bool _Show, Action<Texture2D> _Done)
	{
		TakeScreenshot(_Texture =>
		{
			Texture2D texture = ReadRegion(_Texture, _Region);
			RenderTexture.ReleaseTemporary(_Texture);
			if (_Done != null)
				_Done(texture);
		}, null, null, 1f, 0f, _WithoutUI, null, () =>
		{
			if (_Done != null)
				_Done(null);
		});
	}

	/// <summary>
	/// Captures the rect of a node; with no _Done the shot opens the screenshot sharing dialog. A
	/// given _Texture is filled instead of a new texture: the shot is taken at the texture's scale
	/// (its width over the node's) and the texture is sized to it.
	/// </summary>
	public void TakeNodeScreenshot(UINode _Node, Vector2 _Pivot, bool _WithoutUI = false, Action<Texture2D> _Done = null, Texture2D _Texture = null)
	{
		if (_Node.IsNULL())
			return;

		Rect region = _Node.RectInWCS;
		float scale = _Texture != null && region.width > 0f ? _Texture.width / region.width : 1f;
		TakeScreenshot(_Screen =>
		{
			Texture2D texture = ReadRegion(_Screen, new Rect(region.position * scale, region.size * scale), _Texture);
			RenderTexture.ReleaseTemporary(_Screen);
			if (texture == null)
				return;

			if (_Done != null)
				_Done(texture);
			else
				UIDialogScreenshot.Instantiate(texture);
		}, null, null, scale, 0f, _WithoutUI);
	}

	private IEnumerator CaptureRoutine(Action<RenderTexture> _Done, Action _Before, Action _After, float _Scale, float _Delay, bool _WithoutUI, Camera[] _Cameras, Action _Failed)
	{
		if (_Delay > 0f)
			yield return new WaitForSeconds(_Delay);

		if (_Before != null)
			_Before();

		yield return new WaitForEndOfFrame();

		Camera[] cameras = _Cameras ?? Camera.allCameras;
		Array.Sort(cameras, (Camera _A, Camera _B) => _A.depth.CompareTo(_B.depth));

		RenderTexture target = RenderTexture.GetTemporary(Mathf.Max(1, (int)(Screen.width * _Scale)), Mathf.Max(1, (int)(Screen.height * _Scale)), 24);
		foreach (Camera camera in cameras)
		{
			if (camera == null || !camera.enabled || (_WithoutUI && camera.orthographic))
				continue;
			RenderTexture previous = camera.targetTexture;
			camera.targetTexture = target;
			camera.Render();
			camera.targetTexture = previous;
		}

		if (_After != null)
			_After();

		if (cameras.Length == 0)
		{
			RenderTexture.ReleaseTemporary(target);
			if (_Failed != null)
				_Failed();
			yield break;
		}

		if (_Done != null)
			_Done(target);
	}

	private Texture2D ReadRegion(RenderTexture _Source, Rect _Region, Texture2D _Target = null)
	{
		// Screen rects grow downwards, the texture's rows grow upwards.
		Rect region = Rect.MinMaxRect(Mathf.Max(0f, _Region.xMin), Mathf.Max(0f, _Source.height - _Region.yMax), Mathf.Min(_Source.width, _Region.xMax), Mathf.Min(_Source.height, _Source.height - _Region.yMin));
		if (region.width <= 0f || region.height <= 0f)
			return null;

		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = _Source;
		Texture2D texture = _Target ?? new Texture2D((int)region.width, (int)region.height, TextureFormat.RGB24, false);
		if (texture.width != (int)region.width || texture.height != (int)region.height)
			texture.Resize((int)region.width, (int)region.height);
		texture.ReadPixels(region, 0, 0, false);
		texture.Apply(false);
		RenderTexture.active = previous;
		return texture;
	}
}
