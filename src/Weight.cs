/*
 * Records the object's world position at Start for GetDefaultPos, which returns Vector3.zero
 * before then, and gives its child WeightShadow's material render queue 3001.
 */
using UnityEngine;

public class Weight : MonoBehaviour
{	
	private Vector3 m_Default;

	public Vector3 GetDefaultPos()
	{
		return m_Default;
	}

    private void Start()
    {
		m_Default = transform.position;
		GameObject shadow = transform.Find("WeightShadow").gameObject;
        shadow.GetComponent<Renderer>().material.renderQueue = 3001;
    }
}
