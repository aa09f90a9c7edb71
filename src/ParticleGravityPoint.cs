/*
 * Pulls each live particle of the assigned particle system toward this object's position every
 * frame, in edit mode as well as play mode. A single particle buffer sized to the system's
 * maxParticles is reused: it is read with GetParticles, the positions are moved, and it is written
 * back with SetParticles.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleGravityPoint : MonoBehaviour
{
    [SerializeField] private ParticleSystem m_ParticleSystem;
	[SerializeField] private float          m_Gravity;

    private ParticleSystem.Particle[] m_Particles;
    
    void Awake()
    {
    	if (m_ParticleSystem != null)
    		m_Particles = new ParticleSystem.Particle[m_ParticleSystem.main.maxParticles];
    }

    void Update()
    {
    	// Also allocates here when Awake found no system, so a system assigned later still gets a
    	// buffer.
    	if (m_Particles == null && m_ParticleSystem != null)
    		m_Particles = new ParticleSystem.Particle[m_ParticleSystem.main.maxParticles];
    	
    	// A gravity of zero or below skips the whole pass.
    	if (m_ParticleSystem != null && m_Gravity > float.Epsilon)
        {
			// Converts this object's position into the particle system's transform space before
			// the particle positions are compared with it.
			var point          = m_ParticleSystem.transform.InverseTransformPoint(transform.position);
            var count   	   = m_ParticleSystem.GetParticles(m_Particles);
            
            for (int i = 0; i < count; ++i)
            {
                // MoveTowards never overshoots: with gravity 2 and deltaTime 0.5, a particle moves
                // at most 1 unit and stops exactly on the point.
                m_Particles[i].position = Vector3.MoveTowards(m_Particles[i].position, point, Time.deltaTime * m_Gravity);
            }
            
            m_ParticleSystem.SetParticles(m_Particles, count);
        }
    }
}
