/*
 * Base of the poker table screen. Instantiate picks the HD or SD subclass from AppConfig.IS_HD and
 * passes the group's rect to the abstract three-argument Create. The protected two-argument Create
 * stores the table and subscribes to its CombinationUpdated event, and DoDestroy removes that
 * handler. On each update, OnCombinationUpdated shows or hides m_HighlightLabel with the
 * highlighted combination's index.
 */
using UnityEngine;

public abstract class GUIPokerScreen : UINode
{
    public static GUIPokerScreen Instantiate(UINode _Group, PokerBase _Table, bool _CreateControls = true)
    {
        GUIPokerScreen result;
        if (AppConfig.IS_HD)
        {
            result = UITools.CreateObject<GUIPokerScreenHD>(_Group, "GUIPokerScreen");
        }
        else
        {
            result = UITools.CreateObject<GUIPokerScreenSD>(_Group, "GUIPokerScreen");
        }
        result.Create(_Group.RectInLCS, _Table, _CreateControls);
        return result;
    }

    protected PokerBase Table { get; private set; }

    public UINode ChatButton { get; protected set; }
    public abstract UINode CollectionButton { get; }

    protected UILabel m_HighlightLabel;

    protected GUIPokerScreen()
    {
    }

    protected void Create(Rect _Rect, PokerBase _Table)
    {
        base.Create(_Rect);

        // A null table is logged and returns early, leaving Table unset and no handler subscribed.
        if (_Table.IsNULL())
        {
            Print.LogError("_Table shouldn't be null!");
            return;
        }

        Table = _Table;

        Table.CombinationUpdated += OnCombinationUpdated;
    }

    protected abstract void Create(Rect _Rect, PokerBase _Table, bool _CreateControls);

    protected override void DoDestroy()
    {
        base.DoDestroy();

        Table.CombinationUpdated -= OnCombinationUpdated;
    }

    protected void ShowBlockDialog()
    {
        UIDialogChatBlock.Instantiate(false, Table);
    }

    protected void TakeScreenshot(Vector2 _Pivot)
    {
        ScreenshotManager.Instance.TakeNodeScreenshot(Table, _Pivot);
    }

    public abstract void CreateCardCombinationsPanel();

    /// <summary>
    /// The label is hidden at game end and for RoyalFlush or HighCard; otherwise it shows the
    /// table's highlighted combination index. Nothing happens while either the table or the label
    /// is missing.
    /// </summary>
    protected void OnCombinationUpdated()
    {
        if (Table.IsNotNULL() && m_HighlightLabel.IsNotNULL())
        {
            if (Table.GameEndedPhase)
            {
                m_HighlightLabel.gameObject.SetActive(false);
            }
            else if (Table.HighlightedCardCombination != CardCombination.RoyalFlush &&
                Table.HighlightedCardCombination != CardCombination.HighCard)
            {
                m_HighlightLabel.Text = Table.GetHighlightedCardCombinationIndex().ToString();
                m_HighlightLabel.gameObject.SetActive(true);
            }
            else
            {
                m_HighlightLabel.gameObject.SetActive(false);
            }
        }
    }

}
