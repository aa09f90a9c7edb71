/*
 * Opens a sticker and buy-in buttons panel inside an animated pivot at a given world point, and
 * closes it by shrinking and fading before deactivating it. Create builds a full-size close
 * button, the pivot and the buttons panel, then calls Hide so the panel starts hidden. Show
 * reactivates the panel and runs the grow animation. Picking a sticker sends a chat packet for the
 * table and hides the panel; the buy-in action opens the chips dialog and hides it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

public class UIFastActionsPanel : UINode
{
    private UINode m_AnimatePivot;

	public static UIFastActionsPanel Create(UINode _Group, string _ID, Rect _Rect, Table _Table, Vector2 _Offset)
	{
		UIFastActionsPanel node = UITools.CreateObject<UIFastActionsPanel>(_Group, _ID);
		node.Create(_Rect, _Table, _Offset);
		return node;
	}

    private Table Table
    {
        get; set;
    }

    public override void OnDestroyObserver()
    {
        if (this.IsNotNULL())
        {
            this.Hide();
        }
    }

    public void Show(Vector2 _Position)
    {
        gameObject.SetActive(true);
        // Show takes a world-space point, and the pivot is placed at that point's local equivalent
        // so the buttons appear there.
        m_AnimatePivot.Offset = transform.InverseTransformPoint(_Position);
        UIRender.HotControl = 0;
        ShowAnimate();
    }

    public void Hide()
    {
        // Coroutines cannot start on an inactive object, so Hide on an already hidden panel does
        // nothing.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(AnimateHide(m_AnimatePivot));
        }
    }

    private void Create(Rect _Rect, Table _Table, Vector2 _Offset)
	{
		Create(_Rect);
        Table = _Table;

	    // A close button covers the node's full local rect and is bound to Escape; both call Hide.
	    UIButton.Create(this, "close", RectInLCS, null, null, null, true, null, Hide, KeyCode.Escape);

	    m_AnimatePivot = UINode.Create(this, "pivot", RectInLCS, true);
	    m_AnimatePivot.EnableAttribute(UIAttributeColor.ID);

	    System.Action buyChips = () => 
        {
            Table.ShowDialogChipsBuyInGame();
            Hide();
        };

        // The buy-chips action is passed only for a non-null table outside tournaments. When it is
        // null, the buttons panel blocks its buy-in button.
        var panel = UIFastButtonsPanel.Create(m_AnimatePivot, "buttons", _Offset, _StickerId =>
        {
            GameClient.instance.Send(new ChatSticker(Table.Session.Table.ID, _StickerId, null, Print.LogError));
            Hide();
        }, Table.IsNotNULL() && !Table.Session.IsTournament ? buyChips : null);

        if(AppConfig.IS_HD)
        {
            panel.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        }

	    // This runs after the HD half scaling, so the touch offset uses the panel's final world
	    // rect.
	    m_AnimatePivot.TouchOffset = new RectOffs(0, 0, panel.RectInWCS.yMin - m_AnimatePivot.RectInWCS.yMin, 0);

	    // The panel starts hidden: if the node is active, the hide coroutine runs and finally
	    // deactivates it.
	    Hide();
	}

    /* animation */

    private void ShowAnimate()
    {
        StartCoroutine(AnimateShow(m_AnimatePivot));
    }

    private IEnumerator AnimateShow(UINode _Node)
    {
        var color = m_AnimatePivot.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
        _Node.StartCoroutine(Coroutines.AttributeColorLerp(color, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 0.3f));

        // The fade-in runs in parallel over 0.3s. Meanwhile the scale overshoots from 0.1 to 1.05
        // in about 0.107s, then settles elastically to 1 over 0.3s.
        yield return _Node.StartCoroutine(Coroutines.ScaleLerp(_Node.transform, new Vector2(0.1f, 0.1f), new Vector2(1.05f, 1.05f), 0.32f / 3f));
        // Stops if the node was destroyed during the previous stage.
        if (_Node.IsNULL()) yield break;
        yield return _Node.StartCoroutine(Coroutines.ScaleEaseOutElastic(_Node.transform, new Vector2(1.05f, 1.05f), new Vector2(1f, 1f), 0.3f));
    }

    private IEnumerator AnimateHide(UINode _Node)
    {
        var color = m_AnimatePivot.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
        _Node.StartCoroutine(Coroutines.AttributeColorLerp(color, new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), 0.2f));

        yield return _Node.StartCoroutine(Coroutines.ScaleLerp(_Node.transform, new Vector2(1f, 1f), new Vector2(1.1f, 1.1f), 0.1f));
        if (_Node.IsNULL()) yield break;
        yield return _Node.StartCoroutine(Coroutines.ScaleLerp(_Node.transform, new Vector2(1f, 1f), new Vector2(0.1f, 0.1f), 0.1f));
        gameObject.SetActive(false);
    }
}
