using UnityEngine;

/// <summary>
/// Textures the slots views share: the reels' background and foreground (set on every reel
/// material) and the lobby tables' button. Each is loaded from Resources the first time it is
/// asked for; Reset (at logout) lets them all go.
/// </summary>
public class SlotsTextureManager
{
	#region -------------------------------------------- Constants

	private const string REEL_BACKGROUND = "Backgrounds/reel_background";
	private const string REEL_FOREGROUND = "Backgrounds/reel_foreground";
	private const string TABLE_BUTTON_AVAILABLE = "Tables/slots_table_button_available";
	private const string TABLE_BUTTON_UNAVAILABLE = "Tables/slots_table_button_unavailable";

	#endregion

	#region -------------------------------------------- Fields

	private static SlotsTextureManager m_Instance;

	private Texture2D m_ReelBackground;
	private Texture2D m_ReelForeground;
	private Texture2D m_SlotsTableButtonAvailable;
	private Texture2D m_SlotsTableButtonUnavailable;

	#endregion

	#region -------------------------------------------- Properties

	public static SlotsTextureManager Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new SlotsTextureManager();
			return m_Instance;
		}
	}

	public Texture2D ReelBackground { get { return Load(ref m_ReelBackground, REEL_BACKGROUND); } }

	public Texture2D ReelForeground { get { return Load(ref m_ReelForeground, REEL_FOREGROUND); } }

	public Texture2D SlotsTableButtonAvailable { get { return Load(ref m_SlotsTableButtonAvailable, TABLE_BUTTON_AVAILABLE); } }

	public Texture2D SlotsTableButtonUnavailable { get { return Load(ref m_SlotsTableButtonUnavailable, TABLE_BUTTON_UNAVAILABLE); } }

	/// <summary>
	/// The tint of the reflection under a table's button: full for a table that can be played,
	/// dimmed for one that cannot.
	/// </summary>
	public Color SlotsTableButtonAvailableColor { get { return Color.white; } }

	public Color SlotsTableButtonUnavailableColor { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

	#endregion

	#region -------------------------------------------- Methods

	/// <summary>
	/// Unloads the textures; the next request loads them again.
	/// </summary>
	public void Reset()
	{
		Unload(ref m_ReelBackground);
		Unload(ref m_ReelForeground);
		Unload(ref m_SlotsTableButtonAvailable);
		Unload(ref m_SlotsTableButtonUnavailable);
	}

	private static Texture2D Load(ref Texture2D _Texture, string _Path)
	{
		if (_Texture == null)
		{
			_Texture = ResourceManager.Load<Texture2D>(_Path, true);
			if (_Texture == null)
				Print.LogWarning("Can't load texture at path '" + _Path + "'");
		}
		return _Texture;
	}

	private static void Unload(ref Texture2D _Texture)
	{
		if (_Texture != null)
			Resources.UnloadAsset(_Texture);
		_Texture = null;
	}

	#endregion
}
