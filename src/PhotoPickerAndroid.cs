/*
 * Opens the Android album or camera picker through static calls on a Java class and turns its
 * string replies into the base class's success and cancel events. The class handle is bound in
 * Awake, so shrinking before that returns null and prompting logs an error. Callbacks are
 * registered first, and the picker starts only if registration succeeds.
 */
using UnityEngine;

public class PhotoPickerAndroid : PhotoPicker
{
    private AndroidJavaClass	m_Class		= null;
    private string	m_Scheme;
    private int		m_Counter	= 0;

    void Awake()
    {
        m_Class		= new AndroidJavaClass("com.casino.imageSelector.PhotoChooser");
    }

    protected override byte[] _shrinkImage(string _Path, int _Width, int _Height)
    {
        return (m_Class != null) ? m_Class.CallStatic<byte[]>("shrinkImage", _Path, _Width, _Height) : null;
    }

    /// <summary>
    /// Every prompt type is accepted; any type other than Album opens the camera.
    /// </summary>
    protected override bool _supportPromtType(PromptType _PromptType)
    {
        return true;
    }

    protected override void	_promptPhoto(PromptType _PromptType,
                                         string _ID,
                                         int _Width, int _Height, 
                                         bool _Editing,
                                         SuccessDelegate _Success,
                                         CancelDelegate _Cancel,
                                         string _Scheme)
    {
        if (m_Class != null)
        {
            if (SetCallbacksEvents(_Success, _Cancel))
            {
                if (_PromptType == PromptType.Album)
                    m_Class.CallStatic("choosePhoto", _ID, _Width, _Height, _Editing, _Scheme);
                else
                    m_Class.CallStatic("takePhoto", _ID, _Width, _Height, _Editing, _Scheme);
            }
        }
        else
            Print.LogError("[PhotoPicker] Android Photochooser does not inited");
    }

    void	OnSuccess(string _Path)
    {
        OnSuccessEvent(_Path);
    }

    /// <summary>
    /// The argument is ignored, and null is passed as the error.
    /// </summary>
    void	OnCancel(string _Empty)
    {
        OnCancelEvent(null);
    }

    /// <summary>
    /// A failure also raises the cancel event, carrying the error text, so only a null argument
    /// tells a plain cancel apart.
    /// </summary>
    void	OnFail(string _Error)
    {
        OnCancelEvent(_Error);
    }
}
