using System.Collections.Generic;

/// <summary>
/// Smooths a measured value (the ping time) over the last samples: Last is the mean of the newest
/// samples, as many as the window holds.
/// </summary>
public class Integral
{
	private readonly Queue<float> m_Samples = new Queue<float>();
	private readonly int m_Window;
	private float m_Sum;

	public Integral(int _Window)
	{
		m_Window = _Window < 1 ? 1 : _Window;
	}

	/// <summary>
	/// The mean of the samples in the window; 0 before the first sample.
	/// </summary>
	public float Last
	{
		get { lock (m_Samples) return m_Samples.Count == 0 ? 0f : m_Sum / m_Samples.Count; }
	}

	public void Add(float _Value)
	{
		lock (m_Samples)
		{
			m_Samples.Enqueue(_Value);
			m_Sum += _Value;
			// The oldest sample leaves the window once it is full.
			if (m_Samples.Count > m_Window)
				m_Sum -= m_Samples.Dequeue();
		}
	}
}
