using UnityEngine;
using System;

// Пординный класс для отображения иконки ачивки
public class UIAchievementIcon : UINode
{
    /// <summary>
    /// Style used as the web image's background, kept so the Achievement setter reuses it when the
    /// icon is rebuilt.
    /// </summary>
    private UIStyle m_Background;   // фоновый стиль анимации
    private UINode m_Root;          // корневой объект изображений ачивки
    private UIWebImage m_Image;     // иконка ачивки
    private UIResizableNode m_Frame;// цветная рамка ачивки
    private UIImage m_Rank;      // угловой признак группы ачивок

    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public UIAchievementIcon() {}

    /// <summary>
    /// Статический фабричный метод
    /// </summary>
    /// <param name="_Group">Родительский объект</param>
    /// <param name="_ID">опционально: ID объекта</param>
    /// <param name="_Rect">Прямоугольная область</param>
    /// <param name="_AchievementDescr">Ссылка на описание ачивки</param>
    /// <param name="_Action">Действие, задаваемое при нажатии</param>
    public static UIAchievementIcon Create(UINode _Group, string _ID, Rect _Rect, AchievementDescr _AchievementDescr, Action _Action = null)
    {
        return Create(_Group, _ID, _Rect, _AchievementDescr,  UIRender.GetStyle("background_web"), _Action);
    }

    /// <summary>
    /// Статический фабричный метод
    /// </summary>
    /// <param name="_Group">Родительский объект</param>
    /// <param name="_ID">опционально: ID объекта</param>
    /// <param name="_Rect">Прямоугольная область</param>
    /// <param name="_AchievementDescr">Ссылка на описание ачивки</param>
    /// <param name="_Background">Стиль фона изображения</param>
    /// <param name="_Action">Действие, задаваемое при нажатии</param>
    public static UIAchievementIcon Create(UINode _Group, string _ID, Rect _Rect, AchievementDescr _AchievementDescr, UIStyle _Background, Action _Action = null)
    {
        UIAchievementIcon node = UITools.CreateObject<UIAchievementIcon>(_Group, _ID);
        node.Create(_Rect, _AchievementDescr, _Background, _Action);
        return node;
    }

    // связанная ссылка на ачивку
    public AchievementDescr Achievement
    {
        // Write-only: rebuilds icon, frame and rank marker on the existing child nodes, so the
        // same badge can be reused for another achievement or cleared with null.
        set
        {
            CreateImage(value);
            CreateFrame(value);
			CreateRank(value);
        }
    }

    // создание объектов
    private void Create(Rect _Rect, AchievementDescr _AchievementDescr, UIStyle _Background, Action _Action)
    {
        // The base rect must exist before the root child is created, because the root and every
        // child use RectInLCS.
        base.Create(_Rect);
        // инициализация полей класса
        m_Background = _Background;
        m_Root = UINode.Create(this, "root", RectInLCS);
        // создание производных объектов - картинки и рамки ачивки
        CreateImage(_AchievementDescr);
        CreateFrame(_AchievementDescr);
		CreateRank(_AchievementDescr);
        // если задано действие нажатия - то создаем прозрачный scaleable- объект(подложку) для ловли нажатий
        if (_Action != null)
        {
            // The button is created after the image, frame and rank, so it sits last among the
            // children and covers the whole badge rect to catch presses.
            UIButton.Create(this, "button", RectInLCS, string.Empty, UIRender.GetStyle("invisible_rect_button"), () => { if (_Action != null) _Action(); });
        }
    }

    // создание объекта иконки ачивки
    private void CreateImage(AchievementDescr _AchievementDescr)
    {
        // A null achievement gives UIStyle.none, so an empty slot still keeps an image node that
        // can be filled later.
        UIStyle style = _AchievementDescr != null ? AtlasManager.instance.PrefetchAchievementIcon(_AchievementDescr.Icon) : UIStyle.none;
        // если иконка не существует, то создаем ее
        if (m_Image.IsNULL()) m_Image = UIWebImage.Create(m_Root, "image", RectInLCS, style, m_Background);
        else m_Image.ImageRequest = style;
    }

    // создание объекта рамки ачивки
    private void CreateFrame(AchievementDescr _AchievementDescr)
    {
        // если ссылка ачивки НЕ задана, то рамки нет (используется для пустого отображения иконок)
        if (_AchievementDescr == null) 
        {
            // A null achievement hides the frame instead of destroying it, so a later non-null
            // value only needs to reactivate it.
            if (m_Frame.IsNotNULL())
                m_Frame.gameObject.SetActive(false);
            return;
        }
        
        // если рамка не существует, то создаем ее
        if (m_Frame.IsNULL())
        {
            // The build lambda captures the achievement given at creation time; the else branch
            // only reactivates and refreshes, so a later achievement with another rank does not by
            // itself pass a new rank to this lambda.
            m_Frame = UIResizableNode.Create(m_Root, "ResizableNode", m_Root.RectInLCS, (UINode _Node)=> 
                {
                    UIStyle style = GetFrameStyle(_AchievementDescr.Rank);
                    UIFrame.Create(_Node, "frame", style.AddPaddingToRect(_Node.RectInLCS,UIStyleStateType.Normal), style);

                });
            
        }
        else
        { // иначе просто обновляем ее положение и делаем активной, на случай если она была отключена
            m_Frame.gameObject.SetActive(true);
            m_Frame.UpdateScreen();

        }

    }
    
    // создание объекта ранга
    private void CreateRank(AchievementDescr _AchievementDescr)
    {
        // получаем группу и если она видимая - то создаем если не существует
        AchievementGroup group = _AchievementDescr != null ? AchievementManager.Instance.GetAchievementGroup(_AchievementDescr.GroupID) : null;
        // The corner marker shows only when the achievement's group exists and is visible;
        // otherwise an existing marker is hidden and kept.
        if (group != null && group.Visible)
        {
            UIStyle style = GetRankStyle(_AchievementDescr.Rank);
            if (m_Rank.IsNULL())
            {
                m_Rank = UIImage.Create(m_Root, "rank", RectInLCS, style);
                // The marker ignores events so presses reach the button underneath.
                m_Rank.IgnoreEvents = true;
            }
            else
            {
                m_Rank.gameObject.SetActive(true);
                m_Rank.ImageStyle = style;
            }
        }
        else if (m_Rank.IsNotNULL())
        {   // иначе прячем ранг если он есть
            m_Rank.gameObject.SetActive(false);
        }
    }

    // возвращает стиль атласной группки, соответствующей значению ранга
    private UIStyle GetFrameStyle(int _Rank)
    {
        // Only ranks 1 to 5 have their own frame style; any other rank (0, negative, 6 and up)
        // falls back to the rank 1 frame.
        if (_Rank > 0 && _Rank < 6)
            return UIRender.GetStyle("achievement_frame_rank_" + _Rank);

        return UIRender.GetStyle("achievement_frame_rank_1");
    }

    // возвращает стиль атласной группки, соответствующей значению ранга
    private UIStyle GetRankStyle(int _Rank)
    {
        // Unlike the frame, a rank outside 1 to 5 gets no corner image at all (UIStyle.none).
        if (_Rank > 0 && _Rank < 6)
            return UIRender.GetStyle("achievement_corner_rank_" + _Rank);

        return UIStyle.none;
    }

}
