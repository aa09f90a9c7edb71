using UnityEngine;

/// <summary>
/// Common class for android and other things
/// </summary>
public abstract class UIKeyboard : MonoBehaviour
{
    public enum SpecialKey
    {
        Enter,
        Escape,
        Tab
    }

    /// <summary>
    /// Last textfield(owner) rect in world coordinate system
    /// </summary>
    private Rect m_TextFieldRect;
    /// <summary>
    /// instance
    /// </summary>
    static UIKeyboard()
    {
        // The singleton is always the Android implementation, created on first access to any
        // static member of this type.
        instance = PluginUtility.CreateSinglton<UIAndroidKeyboard>();
    }

    /// <summary>
    /// Singlton of UIKeyboard class.
    /// </summary>
    /// <value>The instance.</value>
    public static UIKeyboard instance { get; private set; }

    /// <summary>
    /// Owner UITextField
    /// </summary>
    private UITextField m_Owner;

    /// <summary>
    /// Owner instance property
    /// </summary>
    protected UITextField Owner { get { return m_Owner; } }

    /// <summary>
    /// TextField's rect in WCS + Offset
    /// </summary>
    protected Rect OwnerRectWithShift
    {
        // The native field is placed where the field appears after the camera shift, so it moves
        // opposite to the offset.
        get { return new Rect(m_Owner.RectInWCS.min - m_Offset, m_Owner.RectInWCS.size); }
    }

    /// <summary>
    /// The m_ offset.
    /// </summary>
    private Vector2 m_Offset;

    /// <summary>
    /// Show keyboard
    /// </summary>
    /// <param name="_TextField">Owner</param>
    /// <param name="_KeyboardType">Type.</param>
    /// <param name="_Text">Text.</param>
    /// <param name="_PlaceHolder">Place holder.</param>
    /// <param name="_MaxLen">Max length.</param>
    public virtual void Show(UITextField _TextField, UIKeyboardType _KeyboardType, string _Text, string _PlaceHolder, int _MaxLen)
    {

        // Switching to another field ends editing on the previous one before ownership moves.
        if (m_Owner.IsNotNULL() && m_Owner.IsNotEqual(_TextField))
        {
            DetachKeyboardFromOwner();
        }

        m_Owner = _TextField;

        SpeechKit.stop();
    }
    /// <summary>
    /// Check Ownership.
    /// </summary>
    /// <param name="_textField">Text field.</param>
    public bool CheckOwnership(UITextField _textField)
    {

        return Owner.IsEqual(_textField);
    }

    /// <summary>
    /// Hide keyboard
    /// </summary>
    public abstract void Hide();

    /// <summary>
    /// Set Text
    /// </summary>
    /// <param name="_text"></param>
    public abstract void SetText(string _text);

    /// <summary>
    /// Detach Keyboard from its owner(TextField) and hide it with hide animation
    /// </summary>
    protected void DetachKeyboardFromOwner()
    {

        if (m_Owner.IsNotNULL())
        {
            m_Owner.StopEditing(false);
        }
        m_Owner = null;
    }

    /// <summary>
    /// Raises the KB rect changed event.
    /// </summary>
    /// <param name="_Rect">Rect.</param>
    protected virtual void InvokeKbRectChanged(Rect _Rect)
    {

        if (m_Owner.IsNotNULL())
        {
            m_Owner.OnKeyboardRectChanged(_Rect);
            // The y offset is how far the field's top, clamped to the camera height, extends past
            // the keyboard's top, never negative. For example, field yMax 700 and keyboard y 600
            // give a shift of 100.
            m_Offset = new Vector2(_Rect.x, Mathf.Max(Mathf.Min(m_Owner.RectInWCS.yMax, UICamera.height) - _Rect.y, 0));
        }
        else
        {
            m_Offset = Vector2.zero;
        }

        Print.Log("UIKeyboard.InvokeKbRectChanged set offset as " + m_Offset);

        // This runs even with no owner, in which case it shifts the camera back by zero.
        UICamera.instance.ShiftCamera(new Vector2(0, m_Offset.y));
    }

    protected string InvokeTextChanged(string _kbText)
    {
        if (m_Owner.IsNotNULL())
        {
            return m_Owner.OnTextChanged(_kbText);
        }

        return _kbText;
    }

    protected void InvokeSpecialkeyEntered(SpecialKey _key)
    {
        if (m_Owner.IsNotNULL())
        {
            m_Owner.OnSpecialKeyEntered(_key);
        }
    }

    protected virtual void LateUpdate()
    {

        if (m_Owner.IsNotNULL())
        {
            Rect newRect = OwnerRectWithShift;
            // The native field is moved only when the shifted rect changes, not every frame.
            if (m_TextFieldRect != newRect)
            {
                m_TextFieldRect = newRect;
                UpdateNativeTFRect(m_TextFieldRect);
            }
        }
    }

    protected abstract void UpdateNativeTFRect(Rect _Rect);


}
