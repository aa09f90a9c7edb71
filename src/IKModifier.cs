/*
 * Keeps an InteractionObject's transform following a bound GameObject, or at its first recorded
 * pose when unbound. Init runs in Awake or on the first bind and caches the component and pose
 * once. UpdatePos then copies the bound object's pose in Update, LateUpdate and Apply, skipping
 * any frame where that object is inactive.
 */
using RootMotion.FinalIK;
using System.Collections.Generic;
using UnityEngine;

public class IKModifier : MonoBehaviour
{
    private InteractionObject			m_InteractionObject		= null;

    private GameObject					m_BindObject			= null;

	private Vector3						m_InitPosition			= Vector3.zero;
	private Quaternion					m_InitRotation			= Quaternion.identity;

    private bool                        m_Inited                = false;

	public InteractionObject			InteractionObj { get { return m_InteractionObject; } }


	/// <summary>
	/// IKAnimatorSetup treats an empty list as accepting every effector.
	/// </summary>
	[SerializeField]
	public List<FullBodyBipedEffector>	m_Effectors				= new List<FullBodyBipedEffector>();

    private void Awake()
    {
        Init();
    }
	private void Update()
	{
		UpdatePos();
	}

	private void LateUpdate()
	{
		UpdatePos();
	}

	public void Apply()
	{
		UpdatePos();
	}

    /// <summary>
    /// The guard records the initial pose only once, even when BindWithObject runs before Awake.
    /// </summary>
    public void Init( )
    {
        if( m_Inited)
        {
            return;
        }
        m_Inited = true;
        m_InteractionObject = GetComponent<InteractionObject>();
        m_InitPosition = transform.position;
		m_InitRotation = transform.rotation;
    }

    public void BindWithObject( GameObject _BindObject)
    {
        Init();
        m_BindObject = _BindObject;
        UpdatePos();
    }

    public void Unbind()
    {
        m_BindObject = null;
        // Restores the pose recorded by Init.
        transform.position = m_InitPosition;
		transform.rotation = m_InitRotation;
	}

	private void UpdatePos()
	{
		if (m_BindObject != null && m_BindObject.gameObject.activeSelf)
		{
			transform.position = m_BindObject.transform.position;
			transform.rotation = m_BindObject.transform.rotation;
		}
	}
}
