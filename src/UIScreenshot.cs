using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The screenshot dialog's content: the captured picture fitted into the frame with the game's
/// address written over it, and a button that saves it as a PNG into the screenshots folder and
/// closes the dialog.
/// </summary>
public class UIScreenshot : UINode
{
	#region Constants
	public const string FOLDER = "Screenshots";
	private const float BUTTON_HEIGHT = 62f;
	private const float PADDING = 16f;
	#endregion

	#region Fields
	private Texture2D m_Screenshot;
	private Action m_Close;
	private string m_SavedPath;
	#endregion

	#region Properties
	/// <summary>
	/// Screenshots can be taken and kept where the program has a folder of its own to keep them in.
	/// </summary>
	public static bool IsSupport
	{
		get { return !string.IsNullOrEmpty(HWPath.PersistentDataPath); }
	}

	/// <summary>
	/// Where the picture was saved; null until it is.
	/// </summary>
	public string SavedPath
	{
		get { return m_SavedPath; }
	}
	#endregion

	#region Static methods
	public static UIScreenshot Create(UINode _Parent, string _ID, Rect _Rect, Texture2D _Screenshot, Action _Close)
	{
		var view = CreateObject<UIScreenshot>(_Parent, _ID);
		view.Create(_Rect, _Screenshot, _Close);
		return view;
	}

	/// <summary>
	/// The rect of a picture of a size fitted, aspect kept, into an area and centred in it.
	/// </summary>
	public static Rect FitRect(Vector2 _Size, Rect _Area)
	{
		if (_Size.x <= 0f || _Size.y <= 0f)
		{
			return _Area;
		}

		float scale = Mathf.Min(_Area.width / _Size.x, _Area.height / _Size.y);
		float width = _Size.x * scale;
		float height = _Size.y * scale;
		return new Rect(_Area.x + 0.5f * (_Area.width - width), _Area.y + 0.5f * (_Area.height - height), width, height);
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Writes the picture into the screenshots folder and closes the dialog.
	/// </summary>
	public void Save()
	{
		if (m_Screenshot != null)
		{
			string folder = HWPath.Combine(HWPath.PersistentDataPath, FOLDER);
			Directory.CreateDirectory(folder);
			m_SavedPath = HWPath.Combine(folder, "screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
			File.WriteAllBytes(m_SavedPath, m_Screenshot.EncodeToPNG());
			StatisticManager.LogUIButtonClick("screenshot_saved");
		}

		if (m_Close != null)
		{
			m_Close();
		}
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, Texture2D _Screenshot, Action _Close)
	{
		base.Create(_Rect);

		m_Screenshot = _Screenshot;
		m_Close = _Close;

		Rect area = new Rect(PADDING, PADDING, _Rect.width - 2f * PADDING, _Rect.height - 3f * PADDING - BUTTON_HEIGHT);
		Vector2 size = _Screenshot != null ? new Vector2(_Screenshot.width, _Screenshot.height) : Vector2.zero;
		Rect picture = FitRect(size, area);

		if (_Screenshot != null)
		{
			UITextureImage.Create(this, "screenshot", picture, _Screenshot, UIScaleMode.ScaleToFit);
		}

		string url = AppConfig.SCREENSHOT_URL;
		if (!string.IsNullOrEmpty(url))
		{
			UIText.Create(this, "watermark", new Rect(picture.x, picture.yMax - 30f, picture.width - 10f, 30f), url, UIRender.GetStyle("screenshot_watermark"));
		}

		UIButton.Create(this, "button_save", new Rect(0.5f * (_Rect.width - 240f), _Rect.height - PADDING - BUTTON_HEIGHT, 240f, BUTTON_HEIGHT), Language.Get("GENERAL_OK").ToUpperInvariant(), UIRender.GetStyle("dialog_button_green"), Save);
	}
	#endregion
}
