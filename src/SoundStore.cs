/*
 * Looks up named sound effects set in the inspector and plays them in 2D, or at a 3D object or
 * point through SoundManager, with volume and pitch varied at random on each play. Initialize must
 * be called before use; until then playback is refused and an error is logged. Sound plays only
 * when the store's multiview slot matches the current one, either slot is ALL, or no multiview
 * manager exists. Destroying the component unloads all clips and disables the store.
 */
using System;
using UnityEngine;

public class SoundStore : MonoBehaviour
{
	/// <summary>
	/// One named effect: its clips, a base volume and pitch with a relative random spread, and a
	/// playback delay.
	/// </summary>
	[Serializable]
	public class SfxAsset
	{
		[SerializeField]
		public string Name;

		[SerializeField]
		[Range(0f, 1f)]
		public float Volume = 1f;

		[SerializeField]
		[Range(0f, 1f)]
		public float VolumeInterval;

		[SerializeField]
		[Range(-3f, 3f)]
		public float Pitch = 1f;

		[SerializeField]
		[Range(0f, 1f)]
		public float PitchInterval;

		[SerializeField]
		public float Delay;

		[SerializeField]
		private AudioClip[] Clips;

		[NonSerialized]
		private int m_LastClip;

		public AudioClip GetRandomClip()
		{
			if (Clips == null)
			{
				return null;
			}
			if (Clips.Length == 0)
			{
				return null;
			}
			// Adds an offset from 1 to Length-1 to the last index, so with two or more clips the
			// same clip never plays twice in a row; with three clips and last index 0, Range(0, 2)
			// gives 0 or 1, so the pick is 1 or 2.
			int clipIndex = (UnityEngine.Random.Range(0, Clips.Length - 1) + m_LastClip + 1) % Clips.Length;
			m_LastClip = clipIndex;
			return Clips[clipIndex];
		}

		public AudioSource PlaySfx2D(float _Volume = -1f)
		{
			AudioClip randomClip = GetRandomClip();
			if (randomClip != null)
			{
				// A negative _Volume, the default, means a random volume is used instead.
				return SoundManager.instance.PlaySfx2D(randomClip, (!(_Volume < 0f)) ? _Volume : GetRandomVolume(), GetRandomPitch(), Delay);
			}
			return null;
		}

		public void Unload()
		{
			Clips = null;
		}

		public float GetRandomVolume()
		{
			// The interval is a fraction of the base: volume 0.8 with interval 0.25 gives a value
			// between 0.6 and 1.0.
			return UnityEngine.Random.Range(Volume - VolumeInterval * Volume, Volume + VolumeInterval * Volume);
		}

		public float GetRandomPitch()
		{
			return UnityEngine.Random.Range(Pitch - PitchInterval * Pitch, Pitch + PitchInterval * Pitch);
		}
	}

	private bool m_Initialized;

	private bool m_Enabled;

	private MultiviewSlot m_PlayingSlot;

	[SerializeField]
	private SfxAsset[] m_SfxList;

	protected Table m_Table;

	public bool Enabled
	{
		get
		{
			return m_Enabled;
		}
		set
		{
			// OnEnabledChanged runs only when the value actually changes.
			if (value != m_Enabled)
			{
				m_Enabled = value;
				OnEnabledChanged(value);
			}
		}
	}

	public bool ShouldPlaySounds
	{
		get
		{
			if (!IsInitialized())
			{
				return false;
			}
			if (ExtensionUINode.IsNULL(MultiviewManager.Instance))
			{
				return true;
			}
			MultiviewSlot currentSlot = MultiviewManager.Instance.CurrentSlot;
			if (currentSlot == MultiviewSlot.ALL || m_PlayingSlot == MultiviewSlot.ALL)
			{
				return true;
			}
			return m_PlayingSlot == currentSlot;
		}
	}

	private void OnDestroy()
	{
		DoDestroy();
	}

	private void Awake()
	{
		Enabled = true;
	}

	public virtual void Initialize(Table _Table = null, MultiviewSlot _Slot = MultiviewSlot.ALL)
	{
		m_Initialized = true;
		m_PlayingSlot = _Slot;
		m_Table = _Table;
	}

	public SfxAsset GetSfx(string _Name)
	{
		for (int i = 0; i < m_SfxList.Length; i++)
		{
			if (m_SfxList[i].Name == _Name)
			{
				return m_SfxList[i];
			}
		}
		return null;
	}

	public AudioClip GetRandomClip(string _Name)
	{
		SfxAsset sfx = GetSfx(_Name);
		if (sfx == null)
		{
			Print.LogWarning("Can't find sound: " + _Name);
			return null;
		}
		return sfx.GetRandomClip();
	}

	public void PlaySfx3D(GameObject _Go, string _Track, bool _DestroyObject = false)
	{
		// When sound is suppressed or the effect is missing, an object marked for destruction is
		// still destroyed, so the point overload leaves no carrier behind.
		if (!(_Go == null) && ShouldPlaySounds)
		{
			SfxAsset asset = GetSfx(_Track);
			if (asset == null)
			{
				Print.LogWarning("Can't find sound: " + _Track);
				if (_DestroyObject)
				{
					UnityEngine.Object.Destroy(_Go);
				}
			}
			else
			{
				SoundManager.instance.PlaySfx3D(_Go, asset.GetRandomClip(), delegate(AudioSource _Src)
				{
					SettingSource(_Src, asset);
				}, asset.Delay, _DestroyObject);
			}
		}
		else if (!(_Go == null) && _DestroyObject)
		{
			UnityEngine.Object.Destroy(_Go);
		}
	}

	/// <summary>
	/// Creates a temporary carrier at the point and passes it on with destruction requested.
	/// </summary>
	public void PlaySfx3D(Vector3 _Point, string _Track)
	{
		GameObject carrier = new GameObject("PlaySoundAtPoint");
		carrier.transform.position = _Point;
		PlaySfx3D(carrier, _Track, true);
	}

	public AudioSource PlaySfx2D(string _Sfx, float _Volume = -1f, bool _PlayAlways = false)
	{
		if (string.IsNullOrEmpty(_Sfx))
		{
			return null;
		}
		if (!IsInitialized())
		{
			return null;
		}
		// _PlayAlways skips only the multiview slot check; the initialization and Enabled checks
		// still apply.
		if (!_PlayAlways && !ShouldPlaySounds)
		{
			return null;
		}
		if (!Enabled)
		{
			return null;
		}
		SfxAsset sfx = GetSfx(_Sfx);
		if (sfx != null)
		{
			return sfx.PlaySfx2D(_Volume);
		}
		Print.LogWarning("Can't find sound effect: " + _Sfx);
		return null;
	}

	protected virtual void OnEnabledChanged(bool _Value)
	{
	}

	protected virtual void DoDestroy()
	{
		SfxAsset[] sfxList = m_SfxList;
		foreach (SfxAsset sfxAsset in sfxList)
		{
			sfxAsset.Unload();
		}
		m_SfxList = null;
		Enabled = false;
	}

	protected bool IsInitialized()
	{
		if (!m_Initialized)
		{
			Print.LogError("The SoundStore should be first initialized (call method Initialize) before use.");
		}
		return m_Initialized;
	}

	protected virtual void SettingSource(AudioSource _Source, SfxAsset _Asset)
	{
		_Source.volume = _Asset.GetRandomVolume();
		_Source.pitch = _Asset.GetRandomPitch();
	}
}
