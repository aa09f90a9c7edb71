/*
 * Feeds a shine effect's angle, phase and size into the renderer's material as five floats through
 * a MaterialPropertyBlock, in edit mode as well. Initialize caches the shader IDs, the Renderer
 * and the angle-derived sine, cosine and scale once, guarded by m_Initialized; Reset clears that
 * guard so the work is redone. Before each render the derived values are recomputed only when the
 * angle changed, and all five floats are then written back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShineSprite : MonoBehaviour
{
  #region Fields

  private bool m_Initialized;
  private Renderer m_Renderer;
  private MaterialPropertyBlock m_PropertyBlock;

  [SerializeField]
  [AnimationProperty( "Angle" )]
  [Range( 0.0f, 360.0f )]
  private float m_Angle;

  private float m_PrevAngle;
  private float m_AngleSin;
  private float m_AngleCos;
  private float m_Scale;

  [SerializeField]
  [AnimationProperty( "Phase" )]
  [Range( 0.0f, 1.0f )]
  private float m_Phase;

  [SerializeField]
  [AnimationProperty( "Size" )]
  private float m_Size;
  private int m_MaterialAngleSinID;
  private int m_MaterialAngleCosID;
  private int m_MaterialScaleID;
  private int m_MaterialPhaseID;
  private int m_MaterialSizeID;

  #endregion
  #region Properties

  private MaterialPropertyBlock PropertyBlock { get { return m_PropertyBlock ?? ( m_PropertyBlock = new MaterialPropertyBlock() ); } }

  /// <summary>
  /// Grows from 1 at multiples of 90 degrees to sqrt(2) at odd multiples of 45. For 30 degrees,
  /// side is 0 and buffer is 15, giving sqrt(2)·cos 15° ≈ 1.366; for 360, side is 8 and buffer is
  /// 45, giving 1.
  /// </summary>
  private float Scale
  {
    get
    {
      int side = Mathf.FloorToInt( m_Angle / 45.0f );
      float buffer = side % 2 == 0
        ? 45.0f - m_Angle % 45.0f
        : m_Angle % 45.0f;
      return 1.4142135f * Mathf.Cos( buffer * 0.017453292f ); // sqrt(2) * cos(x * pi / 180)
    }
  }
  /// <summary>
  /// Sine and cosine of the angle turned by a half circle, which are the negated sine and cosine of
  /// m_Angle.
  /// </summary>
  private float AngleSin { get { return Mathf.Sin(( m_Angle + 180 ) * 0.017453292f); } }
  private float AngleCos { get { return Mathf.Cos(( m_Angle + 180 ) * 0.017453292f); } }

  #endregion
  #region Methods

  private void Awake()
  {
    Initialize();
  }
  private void Reset()
  {
    m_Initialized = false;
    Initialize();
  }
  private void OnValidate()
  {
    Initialize();
  }
  private void OnWillRenderObject()
  {
    if ( m_Renderer == null )
    {
      return;
    }
    m_Renderer.GetPropertyBlock( PropertyBlock );
    // m_PrevAngle is seeded in Initialize, so the trig work reruns only after the angle moves;
    // phase and size are written on every render regardless.
    if( Mathf.Approximately( m_Angle, m_PrevAngle ) == false )
    {
      m_PrevAngle = m_Angle;
      m_AngleSin = AngleSin;
      m_AngleCos = AngleCos;
      m_Scale = Scale;
    }
    PropertyBlock.SetFloat( m_MaterialPhaseID, m_Phase );
    PropertyBlock.SetFloat( m_MaterialAngleSinID, m_AngleSin );
    PropertyBlock.SetFloat( m_MaterialAngleCosID, m_AngleCos );
    PropertyBlock.SetFloat( m_MaterialScaleID, m_Scale );
    PropertyBlock.SetFloat( m_MaterialSizeID, m_Size );
    if( m_Renderer != null )
    {
      m_Renderer.SetPropertyBlock( PropertyBlock );
    }
  }
  private void Initialize()
  {
    if( m_Initialized )
    {
      return;
    }
	m_Initialized = true;
    m_MaterialAngleSinID = Shader.PropertyToID( "_AngleSin" );
    m_MaterialAngleCosID = Shader.PropertyToID( "_AngleCos" );
    m_MaterialScaleID = Shader.PropertyToID( "_Scale" );
    m_MaterialPhaseID = Shader.PropertyToID( "_Phase" );
    m_MaterialSizeID = Shader.PropertyToID( "_Size" );
    // Seeding the previous angle here keeps the first render from recomputing values that were
    // just set.
    m_PrevAngle = m_Angle;
    m_AngleSin = AngleSin;
    m_AngleCos = AngleCos;
    m_Scale = Scale;
    m_Renderer = GetComponent<Renderer>();
    if( m_Renderer != null )
    {
      m_Renderer.GetPropertyBlock( PropertyBlock );
    }
    PropertyBlock.SetFloat( m_MaterialPhaseID, m_Phase );
    PropertyBlock.SetFloat( m_MaterialAngleSinID, m_AngleSin );
    PropertyBlock.SetFloat( m_MaterialAngleCosID, m_AngleCos );
    PropertyBlock.SetFloat( m_MaterialScaleID, m_Scale );
    PropertyBlock.SetFloat( m_MaterialSizeID, m_Size );
  }

  #endregion
}
