/*
 * Moves a node between two offsets: setting Progress recomputes Offset by linear interpolation
 * from From to Target.
 */
using UnityEngine;

/// <summary>
/// Move animation node.
/// </summary>
[ExecuteInEditMode]
public class UIMoveAnimationNode : UINode
{
    [SerializeField]
    private Vector2 m_Target;
    [SerializeField]
    private Vector2 m_From;
    [SerializeField]
    private float m_Progress;

    #region General methods
    public static UIMoveAnimationNode Create(UINode _Group, string _ID, Rect _Rect, bool _Centered = false)
    {
        UIMoveAnimationNode animationNode = UITools.CreateObject<UIMoveAnimationNode>(_Group, _ID);
        animationNode.Create(_Rect, _Centered);
        return animationNode;
    }
    #endregion

    #region Properties
    public Vector2 Target
    { 
        set { m_Target = value; }
        get {return m_Target; }
    }

    public Vector2 From
    { 
        set { m_From = value; }
        get {return m_From; }
    }

    public float Progress
    { 
        set  
        {
            m_Progress = value;
            Update();
        }

        get {return m_Progress; }
    }
    #endregion

    #region Private methods
    private void Create(Rect _Rect, bool _Centered)
    {
        if (_Centered)
        {
            // A centered node sits at the rect's centre, with its local rect shifted back by half
            // its size.
            base.Create(new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height));
            RectInLCS = new Rect(-_Rect.width/2, -_Rect.height/2, _Rect.width, _Rect.height);
        }
        else
        {
            base.Create(_Rect);
        }
        // Both ends start at the current offset, so Progress moves nothing until From or Target is
        // set.
        m_Target = Offset;
        m_From = Offset;
    }

    private void Update()
    {
        // Vector2.Lerp clamps progress to 0..1; from (0, 0) to (100, 50) at 0.5 gives (50, 25).
        Offset = Vector2.Lerp(m_From, m_Target, m_Progress);
    }
    #endregion
}
