/*
 * Relays named hooks to subscribers. Each public method raises one matching delegate, either
 * passing its argument through or turning an int into a bool. The methods are marked
 * UsedImplicitly because nothing in code calls them directly; they are reached by name, in
 * whatever order the caller fires them. All state lives in the handler lists of the events and
 * delegate fields below.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class DealerAnimationEvents : MonoBehaviour
{
	/// <summary>
	/// These four are events, so outside code can only add or remove handlers. The fields from
	/// OnDiscardDeckCardsTaked on are plain delegates, which outside code can also overwrite with =
	/// or invoke directly.
	/// </summary>
	public event Action<string> OnPlayOnLeftHandSound;
	public event Action<string> OnPlayOnRightHandSound;
	public event Action<int> OnCollectOneCardSound;
	public event Action<string> OnPlayOnDealerSound;
	public Action OnDiscardDeckCardsTaked;
	public Action OnShooseCardsTaked;
	public Action OnShooseCardsStaged;
	public Action OnBeginShuffleManyCards;
	public Action OnShuffleCardsDeckDisableCallbacks;
	public Action OnShuffleCardsDeckEnabledCallbacks;
	public Action OnInstartYellowCardCallbacks;
	public Action OnCard1Staged;
	public Action OnCard2Staged;
	public Action OnYellowCardStaged;
	public Action OnTakeCard1;
	public Action OnTakeCard2;
	public Action OnYellowCardTaked;
	public Action<bool> OnChipsTaked1;
	public Action<bool> OnChipsStaged1;
	public Action<int> OnTakeCard;
	public Action<int> OnPlaceCard;
	public Action<bool> OnDiscardCardsVisible;
	public Action OnTapShuffleMachine;
	public Action OnSound;

	[UsedImplicitly]
	public void InsertYellowCard()
	{
		// The null check makes the call a no-op when no handler is attached; every method below
		// uses the same guard.
		if (OnInstartYellowCardCallbacks != null)
		{
			OnInstartYellowCardCallbacks();
		}
	}

	[UsedImplicitly]
	public void ShuffleCardEnabled()
	{
		if (OnShuffleCardsDeckEnabledCallbacks != null)
		{
			OnShuffleCardsDeckEnabledCallbacks();
		}
	}

	[UsedImplicitly]
	public void ShuffleCardsDisabeld()
	{
		if (OnShuffleCardsDeckDisableCallbacks != null)
		{
			OnShuffleCardsDeckDisableCallbacks();
		}
	}

	[UsedImplicitly]
	public void BeginShuffleManyCards()
	{
		if (OnBeginShuffleManyCards != null)
		{
			OnBeginShuffleManyCards();
		}
	}

	[UsedImplicitly]
	public void ShooseCardsStaged()
	{
		if (OnShooseCardsStaged != null)
		{
			OnShooseCardsStaged();
		}
	}

	[UsedImplicitly]
	public void ShooseCardsTaked()
	{
		if (OnShooseCardsTaked != null)
		{
			OnShooseCardsTaked();
		}
	}
	
	[UsedImplicitly]
	public void DiscardDeckCardsTaked()
	{
		if (OnDiscardDeckCardsTaked != null)
		{
			OnDiscardDeckCardsTaked();
		}
	}

	[UsedImplicitly]
	public void YellowCardStaged()
	{
		if (OnYellowCardStaged != null)
		{
			OnYellowCardStaged();
		}
	}

	[UsedImplicitly]
	public void YellowCardTaked()
	{
		if (OnYellowCardTaked != null)
		{
			OnYellowCardTaked();
		}
	}

	[UsedImplicitly]
	public void Card1Staged()
	{
		if (OnCard1Staged != null)
		{
			OnCard1Staged();
		}
	}

	[UsedImplicitly]
	public void Card2Staged()
	{
		if (OnCard2Staged != null)
		{
			OnCard2Staged();
		}
	}

	[UsedImplicitly]
	public void TakeCard1()
	{
		if (OnTakeCard1 != null)
		{
			OnTakeCard1();
		}
	}

	[UsedImplicitly]
	public void TakeCard2()
	{
		if (OnTakeCard2 != null)
		{
			OnTakeCard2();
		}
	}
	
	/// <summary>
	/// The hand index is reduced to a bool: 0 or any negative index gives false, and 1 or higher
	/// gives true, so handlers cannot tell index 1 from index 2.
	/// </summary>
	[UsedImplicitly]
	public void ChipsTaked1(int _HandIndex)
	{
		if (OnChipsTaked1 != null)
		{
			OnChipsTaked1(_HandIndex > 0);
		}
	}

	[UsedImplicitly]
	public void ChipsStaged1(int _HandIndex)
	{
		if (OnChipsStaged1 != null)
		{
			OnChipsStaged1(_HandIndex > 0);
		}
	}

	/// <summary>
	/// Raises the same OnSound delegate as Sound below, so handlers cannot tell the two calls
	/// apart.
	/// </summary>
	[UsedImplicitly]
	public void ChipsSound1()
	{
		if (OnSound != null)
		{
			OnSound();
		}
	}

	[UsedImplicitly]
	public void Sound()
	{
		if (OnSound != null)
		{
			OnSound();
		}
	}

	/// <summary>
	/// Raises OnTakeCard, passing the card index unchanged.
	/// </summary>
	[UsedImplicitly]
	public void SetAnimationCard(int _CardIndex)
	{
		if (OnTakeCard != null)
		{
			OnTakeCard(_CardIndex);
		}
	}

	[UsedImplicitly]
	public void PlaceCard(int _CardIndex)
	{
		if (OnPlaceCard != null)
		{
			OnPlaceCard(_CardIndex);
		}
	}

	/// <summary>
	/// Any nonzero value, such as 1 or -1, arrives as true; only 0 gives false.
	/// </summary>
	[UsedImplicitly]
	public void DiscardCardsVisible(int _Value)
	{
		if (OnDiscardCardsVisible != null)
		{
			OnDiscardCardsVisible(_Value != 0);
		}
	}

	[UsedImplicitly]
	public void ShuffleMachineTap()
	{
		if (OnTapShuffleMachine != null)
		{
			OnTapShuffleMachine();
		}
	}

	[UsedImplicitly]
	public void PlayOnLeftHandSound(string _Track)
	{
		if (OnPlayOnLeftHandSound != null)
		{
			OnPlayOnLeftHandSound(_Track);
		}
	}

	[UsedImplicitly]
	public void PlayOnRightHandSound(string _Track)
	{
		if (OnPlayOnRightHandSound != null)
		{
			OnPlayOnRightHandSound(_Track);
		}
	}

	[UsedImplicitly]
	public void PlayOnDealerSound(string _Track)
	{
		if (OnPlayOnDealerSound != null)
		{
			OnPlayOnDealerSound(_Track);
		}
	}

	/// <summary>
	/// The index is passed through unchanged, unlike in ChipsTaked1 and ChipsStaged1.
	/// </summary>
	[UsedImplicitly]
	public void CollectOneCardSound(int _AnimatedCardIndex)
	{
		if (OnCollectOneCardSound != null)
		{
			OnCollectOneCardSound(_AnimatedCardIndex);
		}
	}
}
