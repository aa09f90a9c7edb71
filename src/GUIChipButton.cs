/*
 * Chip selection button that exists only in HD builds. It scales itself to 1.25 while its chip
 * type is the control bar's selected type. On Select it switches the control bar to its chip,
 * except in tutorial mode, and starts a chip drag for the local account's manual player.
 */
using UnityEngine;

public class GUIChipButton : MonoBehaviour
{
	[SerializeField]
	private ChipType 	m_ChipType;
	
	private Roulette	m_Roulette = null;

	private ChipType	m_PrevActive;

	void	Awake()
	{
		if (!AppConfig.IS_HD)
		{
			gameObject.SetActive(false);
		}
	}
	
	void	Update()
	{
		if (ExtensionUINode.IsNotNULL(m_Roulette))
		{
			// Rescaling happens only when the selection changes.
			if (m_PrevActive != m_Roulette.GUIControlBar.SelectedChipType)
			{
				m_PrevActive = m_Roulette.GUIControlBar.SelectedChipType;
				
				if (m_ChipType == m_PrevActive)
				{
					transform.localScale = 1.25f * Vector3.one;
				}
				else
				{
					transform.localScale = Vector3.one;
				}
			}
		}
	}
	
	public void	Init(Roulette _Roulette)
	{
		m_Roulette = _Roulette;
	}
	
	public void	Select(UIEvent _Event)
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}

		m_Roulette.GUIControlBar.SwitchChip(m_ChipType);
		
		if (ExtensionUINode.IsNotNULL(m_Roulette))
		{
			PlayerManual player = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;

			if (player != null)
			{
				player.RequestDragChip(_Event, null, true);
			}
		}
	}
}
