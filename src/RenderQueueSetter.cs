/*
 * Once at Start, walks this object and all its descendants recursively and sets the render queue
 * of every shared material whose Queue tag is Transparent.
 */
using UnityEngine;

[ RequireComponent ( typeof ( Renderer ) ) ]
public class RenderQueueSetter : MonoBehaviour
{
    [ SerializeField ]
    int m_Queue = -1;

	void Start ()
	{
        SetQueue ( gameObject );
    }

    void SetQueue ( GameObject _Obj )
    {
        if ( _Obj.GetComponent<Renderer> () )
        {
            // GetTag also searches fallback shaders here, and materials with any other Queue tag
            // keep their queue.
            if ( _Obj.GetComponent<Renderer> ().sharedMaterial && ( _Obj.GetComponent<Renderer> ().sharedMaterial.GetTag ( "Queue", true ) == "Transparent" ) )
            {
                // A shared material is the asset used by every renderer that references it, so
                // this change reaches all of them; the default of -1 makes Unity use the shader's
                // own queue.
                _Obj.GetComponent<Renderer> ().sharedMaterial.renderQueue = m_Queue;
            }

            if ( _Obj.GetComponent<Renderer> ().sharedMaterials != null && _Obj.GetComponent<Renderer> ().sharedMaterials.Length > 0 )
            {
                for ( int I = 0; I < _Obj.GetComponent<Renderer> ().sharedMaterials.Length; I++ )
                {
                    if ( _Obj.GetComponent<Renderer> ().sharedMaterials [ I ] && _Obj.GetComponent<Renderer> ().sharedMaterials [ I ].GetTag ( "Queue", true ) == "Transparent" )
                    {
                        _Obj.GetComponent<Renderer> ().sharedMaterials [ I ].renderQueue = m_Queue;
                    }
                }
            }
        }

        foreach ( Transform T in _Obj.transform )
        {
            SetQueue ( T.gameObject );
        }
    }
}
