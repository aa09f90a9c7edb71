/*
 * Shows a row of page dots, drawing the current one with the active material and the others with
 * the inactive one. Each swipe moves the highlight one step and wraps at both ends. After each
 * swipe, m_Method is sent to m_Receiver with an index derived from the current dot.
 */
using UnityEngine;

public class GUIDots : MonoBehaviour
{
	public int	CurrDotIndex
	{
		get
		{
			return m_CurrDotIndex;
		}

		set
		{
			// Wraps values from -Length upward. With 4 dots, -1 becomes 3 and 4 becomes 0.
			m_CurrDotIndex = (m_Dots.Length + value) % m_Dots.Length;
			SwitchDotsMaterials();
		}
	}

	//Listeners
	public void 		Swipe(Vector2 _Dir)
	{
		ProcessDots(_Dir);
		Callback();
	}

	public void 		SetVisibility(bool _Active)
	{
		GetComponent<CollisionObject>().enabled = _Active;
		foreach (var dot in m_Dots)
		{
			dot.GetComponent<Renderer>().enabled = _Active;
		}
	}

	public void 		OverButton(UIEvent _Event)
	{
	}

	public void 		OutButton(UIEvent _Event)
	{
	}

	public void 		ProcessButton(UIEvent _Event)
	{
	}
	
	//Internal
	void 		Callback()
	{
		if (m_Receiver != null)
		{
			// Sends the index one before the current dot, wrapped. With 4 dots and current dot 0,
			// it sends 3.
			m_Receiver.SendMessage(m_Method, (m_Dots.Length + CurrDotIndex - 1) % m_Dots.Length);
		}
	}

	void 		ProcessDots(Vector2 _Dir)
	{
		// Any non-positive x counts as a step backward.
		int dir = _Dir.x > 0? 1 : -1;
		CurrDotIndex = (CurrDotIndex + dir + m_Dots.Length) % m_Dots.Length;
		SwitchDotsMaterials();
	}

	void 		SwitchDotsMaterials()
	{
		for (var i = 0; i < m_Dots.Length; ++i)
		{
			ChangeDot(m_Dots[i], i == m_CurrDotIndex);
		}
	}

	void 		ChangeDot(GameObject _Dot, bool _Active)
	{
		_Dot.GetComponent<Renderer>().material = _Active ? m_ActiveDotMaterial : m_InactiveDotMaterial;
	}

	void		Awake()
	{
		SwitchDotsMaterials();
	}

	// members
	int 								m_CurrDotIndex;

	public Material 					m_ActiveDotMaterial;
	public Material 					m_InactiveDotMaterial;

	public GameObject[] 				m_Dots;

	public GameObject 					m_Receiver;
	public string 						m_Method;
}
