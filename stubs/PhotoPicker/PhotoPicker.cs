// Stand-in for the native photo picker plug-in's entry point (camera and album prompts). The
// platform picker is a component deriving from it (PhotoPickerAndroid on Android), reached through
// the static calls; this host has none, so with no picker no prompt type is supported, a prompt
// ends cancelled, and shrinking an image file hands back its bytes as they are.
using System;
using System.IO;
using UnityEngine;

public abstract class PhotoPicker : MonoBehaviour
{
	public enum PromptType
	{
		Camera,
		Album,
		Gallery = Album,
		FromAlbum = Album
	}

	public delegate void SuccessDelegate(string _Path);

	public delegate void CancelDelegate(string _Error);

	private static PhotoPicker s_Instance;

	private SuccessDelegate m_Success;
	private CancelDelegate m_Cancel;

	protected virtual void OnEnable()
	{
		s_Instance = this;
	}

	protected abstract byte[] _shrinkImage(string _Path, int _Width, int _Height);

	protected abstract bool _supportPromtType(PromptType _PromptType);

	protected abstract void _promptPhoto(PromptType _PromptType, string _ID, int _Width, int _Height, bool _Editing, SuccessDelegate _Success, CancelDelegate _Cancel, string _Scheme);

	public static bool supportPromtType(PromptType _PromptType)
	{
		return s_Instance != null && s_Instance._supportPromtType(_PromptType);
	}

	/// <summary>
	/// Shows the picker; _Success gets the path of the chosen image (saved as _ID, at most _Width x
	/// _Height), _Cancel a null or empty error on cancel and the error text on failure.
	/// </summary>
	public static void promptPhoto(PromptType _PromptType, string _ID, int _Width, int _Height, bool _Editing, SuccessDelegate _Success, CancelDelegate _Cancel, string _Scheme = null)
	{
		if (s_Instance == null)
		{
			if (_Cancel != null)
				_Cancel(null);
			return;
		}
		s_Instance._promptPhoto(_PromptType, _ID, _Width, _Height, _Editing, _Success, _Cancel, _Scheme);
	}

	public static byte[] shrinkImage(string _Path, int _Width, int _Height)
	{
		return s_Instance != null ? s_Instance._shrinkImage(_Path, _Width, _Height) : File.ReadAllBytes(_Path);
	}

	/// <summary>
	/// Keeps the callbacks of one prompt; false while another prompt waits for its answer.
	/// </summary>
	protected bool SetCallbacksEvents(SuccessDelegate _Success, CancelDelegate _Cancel)
	{
		if (m_Success != null || m_Cancel != null)
			return false;
		m_Success = _Success;
		m_Cancel = _Cancel;
		return true;
	}

	protected void OnSuccessEvent(string _Path)
	{
		SuccessDelegate success = m_Success;
		m_Success = null;
		m_Cancel = null;
		if (success != null)
			success(_Path);
	}

	protected void OnCancelEvent(string _Error)
	{
		CancelDelegate cancel = m_Cancel;
		m_Success = null;
		m_Cancel = null;
		if (cancel != null)
			cancel(_Error);
	}
}
