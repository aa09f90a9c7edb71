using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds: effects in 2D (interface) or at a 3D object, and voices one after
/// another from a queue. Effects are scaled by EffectVol (kept in the shared preferences), voices
/// by VoiceVol. Named interface sounds come from the SoundStore on the manager's own object.
/// Audio listeners of the tables' cameras register here so that only the shown table is heard.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private const string VOICE_VOLUME_KEY = "m_VoiceVol";
	private const string VOICES_FOLDER = "Sounds/Voices/";

	private static SoundManager m_Instance;

	private readonly List<AudioListener> m_Listeners = new List<AudioListener>();
	private readonly Queue<AudioClip> m_VoiceQueue = new Queue<AudioClip>();
	private readonly List<AudioSource> m_Sources = new List<AudioSource>();

	private float m_EffectVol = -1f;
	private float m_VoiceVol = -1f;
	private AudioSource m_VoiceSource;
	private float m_VoiceEndTime;
	private SoundStore m_Store;

	public static SoundManager instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = PluginUtility.CreateSinglton<SoundManager>("SoundManager");
			return m_Instance;
		}
	}

	public float EffectVol
	{
		get
		{
			if (m_EffectVol < 0f)
				m_EffectVol = Mathf.Clamp01(MutualPlayerPrefs.GetVolume(1f));
			return m_EffectVol;
		}
		set
		{
			m_EffectVol = Mathf.Clamp01(value);
			MutualPlayerPrefs.SetVolume(m_EffectVol);
		}
	}

	public float VoiceVol
	{
		get
		{
			if (m_VoiceVol < 0f)
				m_VoiceVol = Mathf.Clamp01(PlayerPrefsController.GetFloat(VOICE_VOLUME_KEY, 1f));
			return m_VoiceVol;
		}
		set
		{
			m_VoiceVol = Mathf.Clamp01(value);
			PlayerPrefsController.SetFloat(VOICE_VOLUME_KEY, m_VoiceVol);
			if (m_VoiceSource != null)
				m_VoiceSource.volume = m_VoiceVol;
		}
	}

	private void Awake()
	{
		m_Instance = this;
		m_Store = GetComponent<SoundStore>();
		if (m_Store != null)
			m_Store.Initialize();
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	private void Update()
	{
		if (m_VoiceQueue.Count > 0 && Time.time >= m_VoiceEndTime)
			PlayVoice(m_VoiceQueue.Dequeue());
	}

	#region Effects
	/// <summary>
	/// Plays a named sound of the manager's store; a negative volume takes the store's own.
	/// </summary>
	public AudioSource PlaySfx2D(string _Name, float _Volume = -1f)
	{
		if (string.IsNullOrEmpty(_Name))
			return null;
		if (m_Store == null)
		{
			Print.LogWarning("[SoundManager] No sound store for: " + _Name);
			return null;
		}
		return m_Store.PlaySfx2D(_Name, _Volume, true);
	}

	public AudioSource PlaySfx2D(AudioClip _Clip, float _Volume, float _Pitch, float _Delay)
	{
		if (_Clip == null)
			return null;
		AudioSource source = GetFreeSource();
		source.clip = _Clip;
		source.loop = false;
		source.volume = _Volume * EffectVol;
		source.pitch = _Pitch;
		StartCoroutine(PlayAfter(source, _Delay));
		return source;
	}

	/// <summary>
	/// Plays the clip from an AudioSource on the object; _Setup sets its volume and pitch, which
	/// EffectVol then scales. With _DestroyObject the object goes once the clip has played.
	/// </summary>
	public void PlaySfx3D(GameObject _Object, AudioClip _Clip, Action<AudioSource> _Setup, float _Delay, bool _DestroyObject)
	{
		if (_Object == null)
			return;
		if (_Clip == null)
		{
			if (_DestroyObject)
				Destroy(_Object);
			return;
		}
		AudioSource source = _Object.GetComponent<AudioSource>();
		if (source == null)
			source = _Object.AddComponent<AudioSource>();
		source.clip = _Clip;
		source.loop = false;
		if (_Setup != null)
			_Setup(source);
		source.volume *= EffectVol;
		StartCoroutine(PlayAfter(source, _Delay));
		if (_DestroyObject)
			Destroy(_Object, _Delay + _Clip.length / Mathf.Max(0.01f, Mathf.Abs(source.pitch)));
	}

	private AudioSource GetFreeSource()
	{
		foreach (AudioSource source in m_Sources)
		{
			if (source != null && !source.isPlaying)
				return source;
		}
		AudioSource added = gameObject.AddComponent<AudioSource>();
		m_Sources.Add(added);
		return added;
	}

	private IEnumerator PlayAfter(AudioSource _Source, float _Delay)
	{
		if (_Delay > 0f)
			yield return new WaitForSeconds(_Delay);
		if (_Source != null)
			_Source.Play();
	}
	#endregion

	#region Voices
	/// <summary>
	/// Queues the voice clip Resources "Sounds/Voices/&lt;name&gt;"; it plays after the voices
	/// queued before it.
	/// </summary>
	public void PlayVoiceByName(string _Name)
	{
		AudioClip clip = Resources.Load<AudioClip>(VOICES_FOLDER + _Name);
		if (clip == null)
		{
			Print.LogWarning("[SoundManager] Can't find voice: " + _Name);
			return;
		}
		m_VoiceQueue.Enqueue(clip);
	}

	public void StopAllVoicesAndCleanQueue()
	{
		m_VoiceQueue.Clear();
		m_VoiceEndTime = 0f;
		if (m_VoiceSource != null)
			m_VoiceSource.Stop();
	}

	private void PlayVoice(AudioClip _Clip)
	{
		if (m_VoiceSource == null)
			m_VoiceSource = gameObject.AddComponent<AudioSource>();
		m_VoiceSource.clip = _Clip;
		m_VoiceSource.volume = VoiceVol;
		m_VoiceSource.Play();
		m_VoiceEndTime = Time.time + _Clip.length;
	}
	#endregion

	#region Listeners
	/// <summary>
	/// The newest listener is the one heard; the others are switched off.
	/// </summary>
	public void RegisterListener(AudioListener _Listener)
	{
		if (_Listener == null || m_Listeners.Contains(_Listener))
			return;
		m_Listeners.Add(_Listener);
		SetListenerActive(_Listener, true);
	}

	public void UnregisterListener(AudioListener _Listener)
	{
		if (!m_Listeners.Remove(_Listener))
			return;
		m_Listeners.RemoveAll(_Item => _Item == null);
		// The last registered listener takes over when the heard one leaves.
		if (_Listener.enabled && m_Listeners.Count > 0)
			SetListenerActive(m_Listeners[m_Listeners.Count - 1], true);
	}

	public void SetListenerActive(AudioListener _Listener, bool _Active)
	{
		if (_Listener == null)
			return;
		if (_Active)
		{
			foreach (AudioListener listener in m_Listeners)
			{
				if (listener != null)
					listener.enabled = listener == _Listener;
			}
		}
		_Listener.enabled = _Active;
	}
	#endregion
}
