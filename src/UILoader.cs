/*
 * Shows a spinning loader image with an optional text label below it, centred as one block in the
 * node's rect. CreateOrUpdateView rebuilds all children whenever Create runs or Text changes, and
 * keeps the rotating pivot in m_Pivot. Update turns that pivot every frame, either smoothly or in
 * fixed steps.
 */
using UnityEngine;

public class UILoader : UINode
{
    private UINode m_Pivot;
    private string m_Text;
    private float m_RotationAngle;
    private UIStyle m_LoaderStyle;
    private UIStyle m_LabelStyle;
    private float m_RotationTime;

    public static UILoader Create(UINode _Group, string _ID, Rect _Rect, string _Text = null, UIStyle _LoaderStyle = null, UIStyle _LabelStyle = null, float _RotationAngle = 0f)
    {
        UILoader loader = UITools.CreateObject<UILoader>(_Group, _ID);
        loader.Create(_Rect, _Text, _LoaderStyle, _LabelStyle, _RotationAngle);
        return loader;
    }

    public string Text
    {
        get
        {
            return m_Text;
        }
        set
        {
            // Setting the same text skips the rebuild.
            if (!(m_Text == value))
            {
                m_Text = value;
                CreateOrUpdateView();
            }
        }
    }

    private void Update()
    {
        if (m_Pivot.IsNotNULL())
        {
            // Stepped mode accumulates at 360 degrees per second and then jumps the pivot by
            // exactly the step angle. For example, an angle of 30 jumps every 1/12 second, and any
            // overshoot past the step is dropped on reset.
            if (m_RotationAngle > 0f)
            {
                m_RotationTime += Time.deltaTime * 360f;
                if (m_RotationTime >= m_RotationAngle)
                {
                    m_Pivot.transform.Rotate(new Vector3(0f, 0f, m_RotationAngle));
                    m_RotationTime = 0f;
                }
            }
            else
            {
                // Smooth mode makes one full turn per second.
                m_Pivot.transform.Rotate(new Vector3(0f, 0f, Time.deltaTime * 360f));
            }
        }
    }

    public void Create(Rect _Rect, string _Text, UIStyle _LoaderStyle = null, UIStyle _LabelStyle = null, float _RotationAngle = 0f)
    {
        base.Create(_Rect);
        m_Text = _Text;
        m_LabelStyle = ((_LabelStyle != null) ? _LabelStyle : UIRender.GetStyle("loader_label"));
        m_LoaderStyle = ((_LoaderStyle != null) ? _LoaderStyle : UIRender.GetStyle("loader_image"));
        m_RotationAngle = _RotationAngle;
        CreateOrUpdateView();
    }

    private void CreateOrUpdateView()
    {
        // Every child is removed, including the previous pivot, so the view is rebuilt from
        // scratch each time.
        RemoveAllNodes();
        bool hasText = !string.IsNullOrEmpty(m_Text);
        string text = ((!hasText) ? string.Empty : m_Text);
        float labelHeight = ((!hasText) ? 0f : m_LabelStyle.CalcHeight(text, RectInLCS.width, true));
        // The block is 40 tall without text, or the label height plus 45 with text. The image
        // centre sits 20 below the block's top.
        float blockHeight = ((!hasText) ? 40 : (labelHeight + 45f));
        // For example, a height of 200 with no text gives center.y = 0.5 * (200 - 40) + 20 = 100.
        Vector2 center = new Vector2(0.5f * RectInLCS.width, 0.5f * (RectInLCS.height - blockHeight) + 20f);
        Rect imageRect = new Rect(center.x - m_LoaderStyle.SpriteSize.width * 0.5f, center.y - m_LoaderStyle.SpriteSize.height * 0.5f, m_LoaderStyle.SpriteSize.width, m_LoaderStyle.SpriteSize.height);
        Rect pivotRect = imageRect;
        // Moving the centre by half the size puts the pivot's origin at the image centre. The
        // image is then placed at minus half its size inside the pivot, so it spins about its own
        // centre.
        pivotRect.center += new Vector2(0.5f * imageRect.width, 0.5f * imageRect.height);
        m_Pivot = UINode.Create(this, "pivot", pivotRect, false);
        Rect centredImageRect = new Rect((0f - imageRect.width) * 0.5f, (0f - imageRect.height) * 0.5f, imageRect.width, imageRect.height);
        UIImage.Create(m_Pivot, "loader_image", centredImageRect, m_LoaderStyle).IgnoreEvents = true;
        if (hasText)
        {
            // The label starts 45 below the block's top, matching the block height formula.
            UIText.Create(this, "loader_label", new Rect(0f, 0.5f * (RectInLCS.height - blockHeight) + 45f, RectInLCS.width, labelHeight), text, m_LabelStyle).IgnoreEvents = true;
        }
    }
}
