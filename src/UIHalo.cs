/*
 * Plays a one-shot halo, an image that grows and fades over SHOW_TIME seconds and then removes its
 * own node.
 */
using UnityEngine;

public class UIHalo : UINode
{
    private const float SHOW_TIME = 0.5f;

    private float m_StartTime;

    private UINode m_ScaleNode;

    private UINode m_Img;

    private Rect m_TargetRect;

    private UIStyle Style
    {
        get
        {
            return UIRender.GetStyle("blackjack_control_halo");
        }
    }

    public static UIHalo Create(UINode _Group, Rect _Rect)
    {
        UIHalo uIHalo = UITools.CreateObject<UIHalo>(_Group, "halolo");
        uIHalo.Create(_Rect);
        return uIHalo;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        this.m_ScaleNode = UINode.Create(this, "halo_node", base.RectInLCS, true);
        this.m_Img = UIImage.Create(this.m_ScaleNode, "halo", this.m_ScaleNode.RectInLCS, this.Style, false);
        this.m_Img.SetAlpha(0f);
        this.m_StartTime = Time.time;

        // The world rect is captured once here and reapplied every frame in Update, so the halo
        // stays where it appeared even if its parent moves.
        this.m_TargetRect=RectInWCS;
    }

    private void Update()
    {
        // Scale grows linearly from 0.87 at the start to 1.5 after 0.5 s; alpha falls from 0.7,
        // reaches 0 at 0.35 s and stays clamped at 0 until the halo is removed.
        this.m_ScaleNode.transform.localScale=(Time.time - this.m_StartTime) / SHOW_TIME * 0.63f * ( Vector3.one) + 0.87f * ( Vector3.one);
        this.m_Img.SetAlpha(Mathf.Max(0f,0.7f - (Time.time - this.m_StartTime) / SHOW_TIME));

        RectInWCS=this.m_TargetRect;

        if (Time.time - this.m_StartTime > SHOW_TIME)
        {
            this.Remove(-1f);
        }
    }
}
