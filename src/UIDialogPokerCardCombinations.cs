using UnityEngine;

/// <summary>
/// The hold'em hand chart in a closable window over the table, with the player's current hand
/// highlighted. Opening it again while it is shown closes it; it fades in and out.
/// </summary>
public class UIDialogPokerCardCombinations : UINode
{
	public const string ID = "poker_combinations_dialog";
	private const float FADE_TIME = 0.3f;

	private UIWindowFrame m_Frame;
	private bool m_IsClosing;

	public static UIDialogPokerCardCombinations Instantiate(PokerBase _Table, Rect _Rect)
	{
		UINode parent = _Table.Overlay;
		UIDialogPokerCardCombinations shown = parent.GetComponentInChildren<UIDialogPokerCardCombinations>();
		if (shown.IsNotNULL())
		{
			shown.Close();
			return shown;
		}

		UIDialogPokerCardCombinations dialog = UITools.CreateObject<UIDialogPokerCardCombinations>(parent, ID);
		dialog.Create(_Rect, _Table);
		return dialog;
	}

	public void Close()
	{
		m_IsClosing = true;
	}

	private void Create(Rect _Rect, PokerBase _Table)
	{
		Create(_Rect);
		m_Frame = UIWindowFrame.Create(this, "window_combinations", RectInLCS,
			(_Frame, _FrameRect) => UIPokerCardCombinations.Create(_Frame, "combinations_content", _FrameRect, _Table).Rect,
			Close);
		m_Frame.SetAlpha(0f);
	}

	private void Update()
	{
		if (m_Frame.IsNULL())
		{
			return;
		}

		float step = Time.deltaTime / FADE_TIME;
		if (!m_IsClosing)
		{
			m_Frame.SetAlpha(Mathf.Clamp01(m_Frame.Alpha + step));
		}
		else if (m_Frame.Alpha > 0f)
		{
			m_Frame.SetAlpha(Mathf.Clamp01(m_Frame.Alpha - step));
		}
		else
		{
			Remove();
		}
	}
}
