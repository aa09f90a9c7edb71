/*
 * A screen-button panel for SD tables that adds a vr side button to the base buttons, and that
 * button opens or closes a UISpeechRec panel. Update calls CheckVRButton every frame, so the
 * button follows the tutorial flag and Account.instance.EnableSpeechKit. An open panel is removed
 * when the button becomes hidden.
 */
using UnityEngine;

public class GUIPokerScreenButtonsSD : GUIScreenButtonsBaseSD
{

    public static GUIPokerScreenButtonsSD Instantiate(
        UINode _Group,
        Table _Table, 
        System.Action<Vector2> _OnTakeScreenshot, 
        bool _CreateControls = true
        )
    {
        GUIPokerScreenButtonsSD _instance = UITools.CreateObject<GUIPokerScreenButtonsSD>(_Group, "screen_buttons");
        // The panel covers the whole local rect of the parent group.
        _instance.Create(_Group.RectInLCS, _Table, _OnTakeScreenshot, _CreateControls, false);
        return _instance;
    }

    private UINode m_VrButton;
    private UISpeechRec m_SpeechRec;

    protected override float PanelHeight
    {
        get
        {
            return GUIPokerControlBarSD.PANEL_HEIGHT;
        }
    }

    protected override bool ShowIndicators
    {
        get
        {
            return true;
        }
    }

    protected override void CreateButtons(bool _CreateControls)
    {
        base.CreateButtons(_CreateControls);
        if (_CreateControls)
        {
            // A square 60-unit button sits against the right edge, 131 units above the control
            // bar. For a 640-high panel and a bar height of 90, y = 640 - 90 - 120 - 7 - 4 = 419.
            Rect vrButtonRect = new Rect(RectInLCS.width - 60f, RectInLCS.height - PanelHeight - 120f - 7f - 4f, 60.0f, 60.0f);
            m_VrButton = CrtSideButton(
                    "side_button_vr",
                    vrButtonRect,
                    SideButtonPlace.RIGHT, delegate
                    {
                        // The same button opens the panel when none exists and removes the panel
                        // otherwise.
                        if (m_SpeechRec.IsNULL())
                        {
                            StatisticManager.LogUIButtonClick("vr_open", Table.GameID);
                            m_SpeechRec = UISpeechRec.Instantiate(Table.UIRootForMessage, new Vector2(UICamera.width - vrButtonRect.width, 575f), Table);
                        }
                        else
                        {
                            m_SpeechRec.Remove();
                        }
                    });
            m_VrButton.SetAlpha(SIDE_BUTTONS_TRANSPARENCY);
            UIImage sideButtonImage = UIImage.Create(m_VrButton, "icon", m_VrButton.RectInLCS, UIRender.GetStyle("poker_vr_icon"));
            CheckVRButton(true);
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Destroying the buttons also removes an open panel.
        if (m_SpeechRec.IsNotNULL())
        {
            m_SpeechRec.Remove();
        }
    }

    void CheckVRButton(bool _Forced = false)
    {
        if (m_VrButton.IsNULL())
        {
            return;
        }
        // A forced call lets a hidden button close an open panel even when its visibility did not
        // change this frame.
        bool needRemoveSpeechRec = _Forced;
        // Tutorial tables always hide the button. Otherwise its visibility changes only when the
        // setting differs from its current state.
        if (this.Table.IsTutorial)
        {
            m_VrButton.gameObject.SetActive(false);
        }
        else if (Account.instance.EnableSpeechKit && !m_VrButton.gameObject.activeSelf)
        {
            m_VrButton.gameObject.SetActive(true);
            needRemoveSpeechRec = true;
        }
        else if (!Account.instance.EnableSpeechKit && m_VrButton.gameObject.activeSelf)
        {
            m_VrButton.gameObject.SetActive(false);
            needRemoveSpeechRec = true;
        }
        if (needRemoveSpeechRec && m_VrButton.IsNotNULL() && !m_VrButton.gameObject.activeSelf && m_SpeechRec.IsNotNULL())
        {
            m_SpeechRec.Remove();
        }
    }

    void Update()
    {
        CheckVRButton();
    }
}
