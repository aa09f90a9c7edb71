/*
 * Builds a language picker dialog: a title, a framed grid with one toggle row per available
 * language, and two buttons at the bottom. Create lays out the title and the frame, and the frame
 * calls CreateLanguagesList to fill itself with rows. The pending choice lives in m_Selected and
 * shows only through the toggle states in m_Checkboxes until SwitchLanguage commits it. Committing
 * switches the language and restarts the app. If any table is in play, an error dialog appears
 * instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UILanguageList : UINode
{
    static public string ID { get { return "UILanguageList"; } }
    private string m_Selected;
    /// <summary>
    /// Toggle images keyed by language name. SelectLanguage walks this map to move the On state,
    /// and a later row with the same name replaces the earlier entry.
    /// </summary>
    private Dictionary<string, UIImage> m_Checkboxes = new Dictionary<string, UIImage>();
    private Action m_Close;

    public static UILanguageList Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        UILanguageList languageList = UITools.CreateObject<UILanguageList>(_Group, _ID);
        languageList.Create(_Rect, _Close);
        return languageList;
    }

    private void Create(Rect _Rect, Action _Close)
    {
        base.Create(_Rect);
        m_Selected = Language.Current;
        m_Close = _Close;
        string title = Language.Get("SETTINGS_GENERAL_LANGUAGE");
        UIStyle style = UIRender.GetStyle("dialog_title");
        float titleHeight = style.CalcHeight(title, RectInLCS.width - style.Padding.horizontal) + style.Padding.vertical;
        UIText.Create(this, "title", new Rect(0f, 0f, RectInLCS.width, titleHeight), title, style);
        // The frame is inset 10 on each side. Its height leaves 72 for the button row plus 40 and
        // 20 of margin below the title.
        UIUtils.CreateInnerFrame(this, new Rect(10f, titleHeight, RectInLCS.width - 20f, RectInLCS.height - 72f - 40f - 20f), CreateLanguagesList);
        float slotWidth = 244f;
        float rowHeight = 72f;
        // Two 244-wide button slots are centred. For example, a width of 600 gives rowX = (600 -
        // 488) * 0.5 = 56.
        float rowX = (RectInLCS.width - slotWidth * 2f) * 0.5f;
        float rowY = RectInLCS.yMax - 72f;
        UIButton.Create(this, "button_default", new Rect(rowX + 15f, rowY - 5f + 13f, slotWidth - 30f, rowHeight + 10f - 31f), true, false, false, Language.Get("LANGUAGE_BY_DEFAULT"), UIContentButton.ButtonType.Neutral.ToStyle(), SelectDefault, UIButtonHoverModificator.AppearingEffect, null);
        UIButton.Create(this, "button_ok", new Rect(rowX + 15f + slotWidth, rowY - 5f + 13f, slotWidth - 30f, rowHeight + 10f - 31f), true, false, false, Language.Get("LANGUAGE_SELECT"), UIContentButton.ButtonType.Positive.ToStyle(), SwitchLanguage, UIButtonHoverModificator.AppearingEffect, null);
    }

    private void CreateLanguagesList(Rect _Rect)
    {
        UINode group = UINode.Create(null, "group", new Rect(0f, 0f, _Rect.width - 60f, 0f), false);
        // Cells are 195 wide, with a 30 margin on each side of the frame. For example, a width of
        // 500 gives floor(440 / 195) = 2 columns and indent = (440 - 390) * 0.5 = 25.
        int columnCount = Mathf.FloorToInt((_Rect.width - 60f) / 195f);
        float indent = (_Rect.width - 60f - (float)columnCount * 195f) * 0.5f;
        // Starting at -1 puts the first language in column 0 of row 0 without drawing a separator.
        int column = -1;
        int row = 0;
        Languages.Descriptor[] all = Languages.Descriptor.GetAll();
        // Sorted by Name with string.CompareTo, so the grid order follows the language names, not
        // the localized display names.
        Array.Sort(all, CompareLanguages);
        foreach (Languages.Descriptor descriptor in all)
        {
            // Only descriptors whose name is in Language.All get a row.
            if (Language.All.Contains(descriptor.Name))
            {
                if (column < columnCount - 1)
                {
                    column++;
                }
                else
                {
                    column = 0;
                    row++;
                    // A separator is drawn only when a new row starts, centred vertically on that
                    // row's top edge.
                    UIStyle style = UIRender.GetStyle("horizontal_line");
                    UISize spriteSize = style.GetSpriteSize(UIStyleStateType.Normal);
                    UIImage.Create(group, "line", new Rect(0f, (float)row * 70f - spriteSize.height * 0.5f, _Rect.width - 60f, spriteSize.height), style);
                }
                // Copied into a local so each button's delegate captures its own language code.
                string LanguageCode = descriptor.Name;
                m_Checkboxes[descriptor.Name] = UIImage.Create(group, "toggle", new Rect(indent + (float)column * 195f, (float)row * 70f, 40f, 70f), (m_Selected == LanguageCode) ? UIStyleStateType.On : UIStyleStateType.Normal, UIRender.GetStyle("settings_language_toggle"));
                UIText.Create(group, "name", new Rect(indent + (float)column * 195f + 40f, (float)row * 70f, 145f, 70f), Language.GetLocalizedName(descriptor.Name), UIRender.GetStyle("settings_language_name"));
                // This invisible button spans the whole 195-wide cell, so a click anywhere on the
                // toggle or the name selects that language.
                UIButton.Create(group, "button", new Rect(indent + (float)column * 195f, (float)row * 70f, 195f, 70f), string.Empty, UIStyle.none, delegate { SelectLanguage(LanguageCode); });
            }
        }
        // The group was created with zero height and is now sized to the row count. For example, 7
        // languages in 2 columns end on row 3, giving a height of 4 * 70 = 280.
        group.RectInLCS = new Rect(0f, 0f, _Rect.width - 60f, (float)(row + 1) * 70f);
        // A grid taller than the frame goes into a clipped draggable that scrolls vertically. A
        // shorter grid is linked directly and shifted by the frame position plus the 30 margin.
        if (group.RectInLCS.height > _Rect.height)
        {
            UIDraggable draggable = UIDraggable.Create(this, "draggable", new Rect(_Rect.x + 30f, _Rect.y, _Rect.width - 60f, _Rect.height), new Vector2(0f, 1f), UIDraggable.DraggableBehavior.None);
            draggable.LinkChild(group);
            draggable.EnableAttribute(UIAttributeClipping.ID, true);
            draggable.Movable = group;
        }
        else
        {
            LinkChild(group);
            group.Offset = new Vector2(_Rect.x + 30f, _Rect.y);
        }
    }

    private void SelectDefault()
    {
        SelectLanguage(Language.Default);
    }

    private void SelectLanguage(string _Language)
    {
        m_Selected = _Language;
        foreach (KeyValuePair<string, UIImage> checkbox in m_Checkboxes)
        {
            // Only the entry whose key equals _Language turns On. If no key matches, every toggle
            // shows Normal.
            checkbox.Value.State = ((!(_Language == checkbox.Key)) ? UIStyleStateType.Normal : UIStyleStateType.On);
        }
    }

    private void SwitchLanguage()
    {
        // While any table is playing, the switch is refused and m_Selected is kept for a later
        // attempt.
        if (!TableManager.Instance.HasPlayingTables(false))
        {
            Language.SwitchLanguage(m_Selected, false);
            GameManager.instance.RestartApp();
            // The close callback runs only after the restart has been requested.
            if (m_Close != null)
            {
                m_Close();
            }
        }
        else
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR_LEAVE_TABLE_TITLE"), Language.Get("ERROR_LEAVE_TABLE_BODY"), true, UIDialog.BehaviourType.HideIfHidden);
            StatisticManager.LogErrorMessage("ERROR_LEAVE_TABLE_BODY");
        }
    }

    private int CompareLanguages(Languages.Descriptor _Item0, Languages.Descriptor _Item1)
    {
        return _Item0.Name.CompareTo(_Item1.Name);
    }
}
