/*
 * When multiview is enabled, keeps the local z scale equal to the smaller of the world x and y
 * scales, and recomputes only when lossyScale changes.
 */
using UnityEngine;

public class SlotsItemFX : MonoBehaviour
{
    private Vector3 m_Scale;
    
    void Update()
    {
    	if (Account.instance.EnableMultiview && m_Scale != transform.lossyScale)
    	{
			m_Scale = transform.lossyScale;
		
			var scale = Mathf.Min(m_Scale.x, m_Scale.y);
		
			transform.localScale = transform.localScale.SetZ(scale);
		}
    }
}
