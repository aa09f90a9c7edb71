/*
 * Lobby reels that spin idly. They are either loaded from a per-type prefab under Reels/ or built
 * in code as a fixed 5x4 grid of stacked reels with an Animation component. StartSpin runs an
 * endless loop: wait a random delay, play the animation to its end, then reset every reel.
 * StopSpin halts that loop and resets the reels at once.
 */
using UnityEngine;
using System.Collections;

public class UISlotsLobbyReels : UISlotsReels
{
	//-----------------------------------------------------

	private const int REELS_COL_COUNT		= 5;
	private const int REELS_ROW_COUNT		= 4;
	private const float REELS_MIN_DELAY		= 2f;
	private const float REELS_MAX_DELAY		= 6f;

	[SerializeField]
    [HideInInspector]
	private Animation m_Animation = null;

	//-----------------------------------------------------

	public static UISlotsLobbyReels Instantiate(UINode _Group, SlotsType _SlotsType)
	{
		// The path uses the lowercase enum name, for example Reels/buffalo_lobby_reels. A missing
		// resource makes this return null.
		string path = string.Format("Reels/{0}_lobby_reels", _SlotsType.ToString().ToLowerInvariant());
		UISlotsLobbyReels reels = ResourceManager.Load<UISlotsLobbyReels>(path);
		if (reels.IsNULL())
		{
			return null;
		}

		UISlotsLobbyReels instance = Instantiate<UISlotsLobbyReels>(reels);
		instance.Initialize(_Group);

		return instance;
	}

	public static UISlotsLobbyReels Create(UINode _Group, string _ID, Rect _Rect, SlotsType _SlotsType, ReelsScaleMode _ScaleMode, ReelData[] _ReelsData)
	{
		UISlotsLobbyReels instance = UITools.CreateObject<UISlotsLobbyReels>(_Group, _ID);
		instance.Create(_Rect, _SlotsType, _ScaleMode, _ReelsData);

		return instance;
	}

	//-----------------------------------------------------

	public void StartSpin(float _MinDelay = REELS_MIN_DELAY, float _MaxDelay = REELS_MAX_DELAY)
	{
		// Stopping first means calling StartSpin twice never leaves two loops running.
		StopSpin();
		StartCoroutine(SpinRoutine(_MinDelay, _MaxDelay));
	}

	public void StopSpin()
	{
		StopAllCoroutines();

		for (int i = 0; i < Reels.Length; i++)
		{
			UISlotsReel reel = Reels[i];
			if (reel.IsNotNULL())
			{
				reel.Reset();
			}
		}
	}

	//-----------------------------------------------------

	private void Create(Rect _Rect, SlotsType _SlotsType, ReelsScaleMode _ReelsScaleMode, ReelData[] _ReelsData)
	{
		Create(_Rect, _SlotsType, VerticalAlignment.Center, _ReelsScaleMode);

		int[] sizes = GetReelsSize(REELS_COL_COUNT, REELS_ROW_COUNT);
		CreateReels(0f, 0, sizes, _ReelsData, true, true);
		StackReels();

		CreateAnimation();
	}

	private void CreateAnimation()
	{
		// An existing Animation, such as one from a prefab, is reused before a new one is added.
		// It must not play automatically, because SpinRoutine decides when it runs.
		m_Animation = GetComponent<Animation>();
		if (m_Animation == null)
		{
			m_Animation = gameObject.AddComponent<Animation>();
		}
		m_Animation.playAutomatically = false;
	}

	private IEnumerator SpinRoutine(float _MinDelay, float _MaxDelay)
	{
		if (m_Animation == null)
		{
			yield break;
		}

		while (true)
		{
			// Random.Range for floats includes both ends, so the defaults give 2 to 6 s between
			// spins.
			float delay = Random.Range(_MinDelay, _MaxDelay);
			if (delay > float.Epsilon)
			{
				yield return new WaitForSeconds(delay);	
			}

			m_Animation.Play();
			// If Play leaves nothing running, the wait is skipped and the reels reset straight
			// away.
			if (m_Animation.isPlaying)
			{
				yield return new WaitWhile(() => m_Animation.isPlaying);
			}
			
			for (int i = 0; i < Reels.Length; i++)
			{
				UISlotsReel reel = Reels[i];
				if (reel.IsNotNULL())
				{
					reel.Reset();
				}
			}
		}
	}
}
