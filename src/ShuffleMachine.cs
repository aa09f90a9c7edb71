/*
 * Drives the visuals of a card shuffler. There are two card-stack renderers, one for cards waiting
 * to be shuffled and one for cards already shuffled, and each can be recoloured red or blue and
 * shown or hidden. The object's own Animator plays named states, while an optional display
 * Animator switches between a shuffling state and an open state. Awake must run before any public
 * call because it fills m_Animator.
 */
using UnityEngine;

public class ShuffleMachine : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer m_WaitingForShuffleCards;
	[SerializeField]
	private MeshRenderer m_ShuffledCards;

	[SerializeField]
	private Animator m_DisplayAnimator;

	[SerializeField]
	private Material m_RedCardMaterial;
	[SerializeField]
	private Material m_BlueCardMaterial;

	private Animator m_Animator;

	public void SetCardsPackColor(bool _WaitingCardsRed)
	{
		SetMaterial(m_WaitingForShuffleCards, _WaitingCardsRed);
		// The two stacks always get opposite colours, so true gives a red waiting stack and a blue
		// shuffled stack.
		SetMaterial(m_ShuffledCards, !_WaitingCardsRed);
	}

	public void StartShuffle()
	{
		m_WaitingForShuffleCards.enabled = true;
		m_Animator.Play("StartShuffle");
	}

	public void StopShuffle(bool _Red)
	{
		SetMaterial(m_ShuffledCards, _Red);
		m_ShuffledCards.enabled = true;
		m_Animator.Play("StopShuffle");

		DisplayStop();
	}

	public void Reset()
	{
		m_ShuffledCards.enabled = true;
		m_WaitingForShuffleCards.enabled = true;
		m_Animator.Play("Default");

		DisplayStart();
	}

	public void TakeCards()
	{
		m_ShuffledCards.enabled = false;
	}

	public void PlaceCards(bool _Red)
	{
		SetMaterial(m_WaitingForShuffleCards, _Red);
		m_WaitingForShuffleCards.enabled = true;
	}

	private void Awake()
	{
		m_Animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Hides the waiting stack and puts the display back into its shuffling state.
	/// </summary>
	protected void OnShuffleFinished()
	{
		m_WaitingForShuffleCards.enabled = false;
		DisplayStart();
	}

	private void DisplayStart()
	{
		if (m_DisplayAnimator != null)
		{
			m_DisplayAnimator.Play("Display_Shuffling");
		}
	}

	private void DisplayStop()
	{
		if (m_DisplayAnimator != null)
		{
			m_DisplayAnimator.Play("Display_Open");
		}
	}

	private void SetMaterial(MeshRenderer _MeshRenderer, bool _Red)
	{
		// Unity's sharedMaterials getter returns an array copy, so the edited array must be
		// assigned back.
		Material[] shared = _MeshRenderer.sharedMaterials;
		// Only material slot 1 is swapped, so each renderer needs at least two shared materials.
		shared[1] = _Red ? m_RedCardMaterial : m_BlueCardMaterial;
		_MeshRenderer.sharedMaterials = shared;
	}
}
