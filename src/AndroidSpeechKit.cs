/*
 * Forwards speech-recognition start, stop, cancel and permission requests from the SpeechKit base
 * to static methods of one Java class, looked up once and shared by every instance.
 */
using UnityEngine;

public class AndroidSpeechKit : SpeechKit
{
    static private AndroidJavaClass	_Class	= null;
    /// <summary>
    /// Creates the Java class handle on first access and reuses it afterwards.
    /// </summary>
    static private AndroidJavaClass AndroidClass
    {
        get
        {
            if (_Class == null)
            {
                _Class = new AndroidJavaClass("com.casino.service.SpeechKitManager");
            }

            return _Class;
        }
    }

    protected override void	startInstance()
    {
        AndroidClass.CallStatic("start");
    }

    protected override void	stopInstance()
    {
        AndroidClass.CallStatic("stop");
    }

    protected override void	cancelInstance()
    {
        AndroidClass.CallStatic("cancel");
    }

    /// <summary>
    /// A permission request calls the Java "init" method.
    /// </summary>
    protected override void	requestPermissionInstance()
    {
        AndroidClass.CallStatic("init");
    }

    public static bool IsAvailable()
    {
        return AndroidClass.CallStatic<bool>("isRecognitionAvailable");
    }
}
