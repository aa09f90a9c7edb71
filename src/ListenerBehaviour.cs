/*
 * Defers completion of string promises by one frame. A public method starts a coroutine on a
 * lazily created singleton component, and that coroutine yields once before calling Success, Fail
 * or Cancel on the Deferred, so the promise settles on a later Unity frame.
 */
using System.Collections;
using Promises;
using UnityEngine;

public class ListenerBehaviour : MonoBehaviour
{
    static ListenerBehaviour m_Instance;

	public static ListenerBehaviour Instance
    {
        get
        {
            // The first access creates a new GameObject that holds the component and later
            // accesses reuse it; if that object is destroyed, Unity's null comparison makes this
            // build a new one.
            if ( m_Instance == null )
            {
                GameObject Container = new GameObject ( "ListenerBehaviour" );
                m_Instance = Container.AddComponent<ListenerBehaviour> ();
            }

            return m_Instance;
        }
    }

    IEnumerator SuccessCoroutine ( Deferred<string> _Promise, string _Text )
    {
        yield return null;
        _Promise.Success ( _Text );
    }

    IEnumerator FailCoroutine ( Deferred<string> _Promise, string _Text )
    {
        yield return null;
        _Promise.Fail ( _Text );
    }

    IEnumerator CancelCoroutine ( Deferred<string> _Promise, string _Text )
    {
        yield return null;
        _Promise.Cancel ( _Text );
    }

    public void Success ( Deferred<string> _Promise, string _Text )
    {
        StartCoroutine ( SuccessCoroutine ( _Promise, _Text ) );
    }

    public void Fail ( Deferred<string> _Promise, string _Text )
    {
        StartCoroutine ( FailCoroutine ( _Promise, _Text ) );
    }

    public void Cancel ( Deferred<string> _Promise, string _Text )
    {
        StartCoroutine ( CancelCoroutine ( _Promise, _Text ) );
    }
}
