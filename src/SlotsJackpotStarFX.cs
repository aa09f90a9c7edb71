/*
 * Animated star effect. An animation writes Phase, and after each animated apply the object is
 * placed, in x and y only, at that fraction of the way from the source to the target. Sounds play
 * through an optional sound store, and Completed is a one-shot callback.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class SlotsJackpotStarFX : SlotsItemFX
{
    private SlotsSoundStore m_SoundStore;
    
    [HideInInspector]
    public float Phase;
    
    [SerializeField] private GameObject m_StarNode;
    [SerializeField] private Transform  m_Source;
    [SerializeField] private Transform  m_Target;
    [SerializeField] private Transform  m_Object;

	public GameObject StarNode  { get { return m_StarNode; }}
	public Transform  Target    { get { return m_Target; }}
	
    public Action     Completed { get; set; }
    
    public void Initialize(SlotsSoundStore _SoundStore)
    {
        m_SoundStore = _SoundStore;
    }
    
    public void PlaySound(string _Clip)
    {
        if (m_SoundStore == null)
            return;

        m_SoundStore.PlaySfx2D(_Clip);
    }
    
    /// <summary>
    /// Unity calls this after the Animator applies its properties, so the position follows Phase.
    /// ExecuteInEditMode lets this also happen in the editor. A Phase of 0 gives the source, 1
    /// gives the target and 0.5 gives the midpoint.
    /// </summary>
    void OnDidApplyAnimationProperties()
    {
        var a = (Vector2)m_Source.position;
        var b = (Vector2)m_Target.position;
        
        var current = Vector2.Lerp(a, b, Phase);
        
        m_Object.position = m_Object.position.SetXY(current);
    }
    
    /// <summary>
    /// Completed is cleared after it runs, so each assigned callback fires at most once.
    /// </summary>
    public void InvokeCompleted()
    {
        if (Completed != null)
            Completed();
        
        Completed = null;
    }
}
