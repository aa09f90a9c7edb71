/*
 * Shows the lobby button for creating a private poker table, sized from its style sprite, with a
 * style that switches between pro and regular to follow the controller.
 */
using UnityEngine;

public class UIPokerPrivateView : UIBasePrivateView
{
    #region UIPokerPrivateView
    public static UIPokerPrivateView Create(UINode _List, string _ID, System.Action _Action, UILobbyController _Controller)
    {
        UIPokerPrivateView uiPokerPrivateView = UITools.CreateObject<UIPokerPrivateView>(_List, _ID);

        uiPokerPrivateView.Create(_Action, _Controller);

        return uiPokerPrivateView;
    }
    #endregion
    public override bool LinkToList { get { return false; } }

    #region Fields

    private UIButton m_Button;
    private UILobbyController m_Controller;
    private bool m_IsPro;

    #endregion

    #region UIPokerPrivateView

    private void Create(System.Action _Action, UILobbyController _Controller)
    {
        m_Controller = _Controller;
        m_IsPro = m_Controller.IsPro;
        UIStyle sStyle = GetStyle();

        // Height is 73 on HD and 92 otherwise; width keeps the sprite's aspect, and non-HD screens
        // wider than 1050 add 100 to the node width. Example: a 200 by 100 sprite gives a width of
        // 184 without HD.
        float height = AppConfig.IS_HD ? 73 : 92;
        float width = height * sStyle.SpriteSize.width / sStyle.SpriteSize.height;
        base.Create(new Rect(0f, 0f, width + (!AppConfig.IS_HD && UICamera.width > 1050 ? 100 : 0), height));

        m_Button = UIButton.Create(this, "private_table", RectInLCS, string.Empty, sStyle, _Action, UIButtonHoverModificator.DarkeningEffect);
    }

    private UIStyle GetStyle()
    {
      return UIRender.GetStyle(m_IsPro ? "lobby_table_new_poker_pro" : "lobby_table_new_poker");
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // On enable the pro flag is checked again, and the button style is swapped only when it
        // has changed.
        if (m_Controller != null && m_IsPro != m_Controller.IsPro)
        {
            m_IsPro = m_Controller.IsPro;

            m_Button.Style = GetStyle();
        }
    }
    #endregion
}
