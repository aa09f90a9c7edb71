using UnityEngine;

/// <summary>
/// Base class for layout from UILib.
/// </summary>
public abstract class UIBaseLayoutControl : UINode, IMeasurable
{
    /// <summary>
    /// Informations about last measurment
    /// </summary>
    private Vector2? m_MaxSizeCache;
    /// <summary>
    /// Internal methid for measure
    /// </summary>
    /// <param name="_MaxSize"></param>
    /// <returns></returns>
    protected abstract Vector2 DoMeasure(Vector2 _MaxSize);
    /// <summary>
    /// Internal arange
    /// </summary>
    /// <param name="_Position"></param>
    /// <param name="_Size"></param>
    /// <returns></returns>
    protected abstract Vector2 DoArrange(Vector2 _Position, Vector2 _Size);
    /// <summary>
    /// Size desired by the layout after the last measurement
    /// </summary>
    public Vector2 DesiredSize { get; private set; }


    /// <summary>
    /// Method, which invoke when layout size is changed
    /// </summary>
    /// <param name="_Prev"></param>
    /// <param name="_New"></param>
    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        // Measuring uses the new size as the available maximum.
        Measure(_New.size);
        // Arrange may return a size different from the desired size. That returned size becomes
        // the node's local size and is passed up in place of _New.
        m_RectInLCS.size = DoArrange(m_RectInLCS.position, DesiredSize);
        base.UpdateSizes(_Prev, m_RectInLCS);
    }
    /// <summary>
    /// Measures the layout within the given max size
    /// </summary>
    /// <param name="_MaxSize"></param>
    public void Measure(Vector2 _MaxSize)
    {
        // m_MaxSizeCache is never assigned here, so this comparison is against null and DoMeasure
        // runs on every call.
        if (m_MaxSizeCache != _MaxSize)
            DesiredSize = DoMeasure(_MaxSize);
    }

    /// <summary>
    /// Event is raised when layout should be invalidated and measured again.
    /// </summary>
    public void InvalidateLayout()
    {
        // Passing the current rect as both previous and new forces a measure and arrange within
        // the current size.
        UpdateSizes(RectInLCS, RectInLCS);
    }

    /// <summary>
    /// Measures given UINode, if it is instance of IMeasurable.
    /// </summary>
    /// <param name="_MaxSize">Max layout size</param>
    /// <param name="_Node">UINode node</param>
    public static void Measure(UINode _Node, Vector2 _MaxSize)
    {
        if (_Node is IMeasurable)
            ((IMeasurable)_Node).Measure(_MaxSize);
    }
    /// <summary>
    /// Return DesiredSize for node if it is IMeasurable other way return RectInLCS.Size
    /// </summary>
    /// <param name="_Node">UINode</param>
    /// <returns>Desired size info</returns>
    public static Vector2 GetDesiredSize(UINode _Node)
    {
        // A null node has zero desired size. Nodes that are not measurable report their current
        // local size.
        if (_Node.IsNULL())
            return Vector2.zero;
        if (_Node is IMeasurable)
            return ((IMeasurable)_Node).DesiredSize;
        return _Node.RectInLCS.size;
    }
}
