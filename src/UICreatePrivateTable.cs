using System;
using UnityEngine;

/// <summary>
/// Confirms a private table whose stakes were chosen in the lobby: its buy-in, stakes and seats,
/// the player's balance and a button that creates it. Without chips for the minimum buy-in the
/// button leaves the dialog open (the chips offer takes over); with them it hands on to the caller,
/// who closes the dialog and creates the table.
/// </summary>
public class UICreatePrivateTable : UIDialogNotificationContent
{
	#region Constants
	private const float LABEL_X = 55f;
	private const float VALUE_X = 295f;
	private const float LABEL_WIDTH = 175f;
	private const float VALUE_WIDTH = 155f;
	private const float ROW_HEIGHT = 38f;
	private const float ROW_STEP = 39f;
	#endregion

	#region Fields
	private TableInfo m_Table;
	private Action m_Success;
	#endregion

	#region Properties
	public TableInfo Table
	{
		get { return m_Table; }
	}

	protected override Action<Rect> CreateBannerNode { get { return _Rect => CreateBanner(this, _Rect, BannerColor.Red, Language.Get("CREATE_PRIVATE_TABLE_TITLE").ToUpperInvariant()); } }
	protected override Func<Rect, Rect> CreateInnerContentNode { get { return CreateInnerFrameContent; } }
	protected override Func<Rect, Rect> CreateTextsNode { get { return CreateTexts; } }
	protected override Func<Rect, Rect> CreateButtonsNode { get { return _Rect => { CreateButtons(this, _Rect, GetButtons()); return _Rect; }; } }
	#endregion

	#region Static methods
	public static UICreatePrivateTable Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, Action _Close, Action _Success)
	{
		var node = UITools.CreateObject<UICreatePrivateTable>(_Group, _ID);
		node.Create(_Rect, _Table, _Close, _Success);
		return node;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// The create button's work: hands on when the player has chips for the minimum buy-in.
	/// </summary>
	public void Confirm()
	{
		long minBuyin = m_Table.Buyin != null ? m_Table.Buyin.MinBuyin : 0;
		if (GameManager.instance.IsEnoughChips(minBuyin, m_Close) && m_Success != null)
		{
			m_Success();
		}
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, TableInfo _Table, Action _Close, Action _Success)
	{
		// The fields are set first: the base Create builds the content, which reads them.
		m_Table = _Table;
		m_Success = _Success;
		base.Create(_Rect, _Close);
	}

	private Rect CreateInnerFrameContent(Rect _Rect)
	{
		_Rect.height = 3f * ROW_STEP + 40f;
		UINode frame = UINode.Create(this, "inner_frame", _Rect);
		UIUtils.CreateInnerFrame(frame, frame.RectInLCS);

		UIStyle labelStyle = UIRender.GetStyle("create_private_pro_table_label");
		UIStyle valueStyle = UIRender.GetStyle("create_private_pro_table_value");
		string[] labels = { "CREATE_PRIVATE_PRO_TABLE_BUYINS", "CREATE_PRIVATE_PRO_TABLE_STAKES", "CREATE_PRIVATE_PRO_TABLE_PLACES" };
		string[] values = { m_Table.BuyinToString(), m_Table.BlindsToString(), m_Table.Places.ToString() };

		for (int i = 0; i < labels.Length; i++)
		{
			float y = 20f + i * ROW_STEP;
			UIText.Create(frame, "label_" + i, new Rect(LABEL_X, y, LABEL_WIDTH, ROW_HEIGHT), Language.Get(labels[i]).ToUpperInvariant(), labelStyle);
			UIText.Create(frame, "value_" + i, new Rect(VALUE_X, y, VALUE_WIDTH, ROW_HEIGHT), values[i], valueStyle);
		}

		return _Rect;
	}

	private Rect CreateTexts(Rect _Rect)
	{
		_Rect.height = 45f;
		_Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);

		double balance = Account.instance.Info != null ? Account.instance.Info.RealAmount : 0;
		UIText.Create(this, "balance", _Rect, Language.Format("DIALOG_CHIPS_BALANCE", balance.ToDisplayCurrencyString(false, false, true, true, false)).ToUpperInvariant(), UIRender.GetStyle("dialog_create_private_table_balance"));
		return _Rect;
	}

	private UIContentButton[] GetButtons()
	{
		return new[]
		{
			new UIContentButton
			{
				Text = Language.Get("CREATE_PRIVATE_TABLE_BUTTON"),
				Type = UIContentButton.ButtonType.PositiveRadial,
				Delegate = Confirm,
				DontCloseOnPress = true,
				HotKey = KeyCode.Return
			}
		};
	}
	#endregion
}
