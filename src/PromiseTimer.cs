/*
 * Cancels a promise after a delay unless it has resolved by then; the wait runs as a coroutine on
 * this component, so deactivating or destroying its GameObject drops the timeout.
 */
using Promises;
using System.Collections;
using UnityEngine;

public class PromiseTimer : MonoBehaviour
{
    public void CancelInTime<TSuccess> ( Deferred<TSuccess> _Deferred, float _Time )
    {
        StartCoroutine ( DoCancelInTime ( _Deferred, _Time ) );
    }

    IEnumerator DoCancelInTime<TSuccess> ( Deferred<TSuccess> _Deferred, float _Time )
    {
        yield return new WaitForSeconds ( _Time );

        if ( !_Deferred.IsResolved )
        {
            Print.Log ( "Cancelling promise by timeout " + _Deferred );
            _Deferred.Cancel();
        }
    }
}
