/*
 * Bridges a Java callback interface to a string promise; each callback goes through
 * ListenerBehaviour, so the promise is settled from a Unity coroutine one frame later.
 */
using Promises;
using UnityEngine;

public class SimpleResultListener : AndroidJavaProxy 
{
    Deferred<string> m_Deferred;

    public SimpleResultListener ( Deferred<string> _Deferred )
        : base ( "com.casino.utils.ISimpleResultListener" )
    {
        m_Deferred = _Deferred;
    }

    void onSuccess ( string _Token )
    {
        ListenerBehaviour.Instance.Success ( m_Deferred, _Token );
    }

    void onError ( string _Error )
    {
        ListenerBehaviour.Instance.Fail ( m_Deferred, _Error );
    }

    void onCancel ()
    {
        ListenerBehaviour.Instance.Success ( m_Deferred, "User cancelled login" );
    }
}
