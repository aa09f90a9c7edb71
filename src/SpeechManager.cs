using System;
using UnityEngine;

/// <summary>
/// Voice input: starts a Recognizer on the platform's speech kit and receives the kit's callbacks
/// (sent to this object by name) for the recognizer being run: recording started, recording done,
/// the recognized text or an error.
/// </summary>
public class SpeechManager : MonoBehaviour
{
	public static SpeechManager instance { get; private set; }

	private Recognizer m_Current;

	private void Awake()
	{
		instance = this;
		if (Application.platform == RuntimePlatform.Android)
		{
			SpeechKit.Instance = new AndroidSpeechKit();
			SpeechKit.requestPermission();
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public bool IsAvailable()
	{
		return SpeechKit.Instance is AndroidSpeechKit && AndroidSpeechKit.IsAvailable();
	}

	/// <summary>
	/// Cancels the recognizer still running and starts a new one; its result or error goes to the
	/// callbacks once, and the recognizer is then removed.
	/// </summary>
	public Recognizer Begin(Action<string> _Success, Action<string> _Failed = null)
	{
		if (m_Current != null)
		{
			m_Current.Cancel();
			m_Current.Remove();
		}
		m_Current = Recognizer.Instantiate(_Success, _Failed);
		m_Current.StartRecognize();
		return m_Current;
	}

	public void OnRecordingStarted(string _Unused)
	{
		if (m_Current != null)
			m_Current.Status = Recognizer.State.Recording;
	}

	public void OnRecordingFinished(string _Unused)
	{
		if (m_Current != null)
			m_Current.Status = Recognizer.State.Procissing;
	}

	public void OnRecognitionResult(string _Text)
	{
		Finish(_Recognizer => { if (_Recognizer.Success != null) _Recognizer.Success(_Text); });
	}

	public void OnRecognitionError(string _Error)
	{
		Finish(_Recognizer => { if (_Recognizer.Failed != null) _Recognizer.Failed(_Error); });
	}

	private void Finish(Action<Recognizer> _Report)
	{
		Recognizer recognizer = m_Current;
		m_Current = null;
		if (recognizer == null)
			return;
		recognizer.Status = Recognizer.State.Idle;
		_Report(recognizer);
		recognizer.Remove();
	}
}
