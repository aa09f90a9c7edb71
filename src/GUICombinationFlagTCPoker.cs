/*
 * Draws a curved text flag off-screen into a 512 by 512 render texture and shows that texture on
 * this object's mesh. Init builds the texture, a UI node tree and a UI layout bound to the
 * texture, and it must run before ShowText or HideText, which use the fields it sets. ShowText and
 * HideText rebuild the curved text and grow or shrink a curved background through a phase from 0
 * to 1, either at once or through coroutines. Each visual change only sets m_WillRender;
 * LateUpdate then copies the background mesh into the MeshFilter and renders the layout.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GUICombinationFlagTCPoker : MonoBehaviour
{
  [SerializeField]
  private float m_Scale;
  [SerializeField]
  private SplineSerialized m_SplineData;

  /// <summary>
  /// Side in pixels of both the square render texture and the layout root; the gizmo outline is
  /// derived from it too.
  /// </summary>
  private readonly int m_RenderTextureSize = 512;

  private RenderTexture m_RenderTexture;

  private UINode m_LayoutRoot;
  private UINode m_ImageRoot;
  private int m_CurrentLayout = 0;

  private MeshRenderer m_MeshRenderer;
  private MeshFilter m_MeshFilter;

  /// <summary>
  /// Both the background image and the text are bent along this spline; its Length bounds the text
  /// measurement in CreateFlagText.
  /// </summary>
  private ConstantVelocitySpline3 m_Spline;
  private UIStyle m_Style;
  private UISplineImage m_Image;
  private UICurvedText m_Text;

  /// <summary>
  /// Dirty flag: any number of changes in one frame lead to a single mesh update and layout render
  /// in LateUpdate.
  /// </summary>
  private bool m_WillRender;
  private Coroutine m_UpdateFlagSizeAnimation;
  private string m_TextString;
  private Vector2 m_TextSize;
  private UIAttributeColor m_FadeTextAttribute;
  private Coroutine m_FadeTextAnimation;

  public void Init()
  {
    m_MeshFilter = GetComponent<MeshFilter>();
    m_MeshRenderer = GetComponent<MeshRenderer>();

    m_RenderTexture = new RenderTexture(m_RenderTextureSize, m_RenderTextureSize, 0);
    m_Style = UIRender.GetStyle("tcpoker_combination_flag_curved_text");
    m_Spline = new ConstantVelocitySpline3(m_SplineData.GetSpline(), 10);

    m_LayoutRoot = UINode.Create(null, "root", new Rect(0, 0, m_RenderTextureSize, m_RenderTextureSize));
    m_ImageRoot = UINode.Create(m_LayoutRoot, "image_root", m_LayoutRoot.RectInLCS);

    var materialPropertyBlock = new MaterialPropertyBlock();
    // A property block sets the texture on this renderer alone, leaving the shared material
    // unchanged.
    materialPropertyBlock.SetTexture("_MainTex", m_RenderTexture);
    m_MeshRenderer.SetPropertyBlock(materialPropertyBlock);

    // OnDestroy treats a layout id of 0 as "never registered" and skips unregistering.
    m_CurrentLayout = UIRender.RegisterLayout(m_RenderTexture);
    UIRender.RegisterGroup(m_LayoutRoot, m_LayoutRoot.RectInWCS, UIPriority.Normal, m_CurrentLayout);
  }
  
  public void ShowText(string _Text, bool _Highlight, float _FadeTime = -1f)
  {
    // _Text must not be null. Repeating the current text only updates the highlight; a new text is
    // rebuilt and the background regrows from phase 0 to 1.
    if (!_Text.Equals(m_TextString))
    {
      m_TextString = _Text;
      m_TextSize = CreateFlagText(m_TextString);
      UpdateFlagSize(0, 1, _FadeTime);
    }

    // The highlight always changes instantly here, whatever _FadeTime is.
    SetHighlight(_Highlight);
  }

  public void SetHighlight(bool _Highlight, float _FadeTime = -1f)
  {
    // Text stays white; only alpha changes, 1 when highlighted and 0.6 otherwise.
    UpdateTextColor(_Highlight ? 1f : 0.6f, _FadeTime);
  }

  public void HideText(float _FadeTime = -1f)
  {
    if (m_TextString == null)
    {
      return;
    }

    // Clearing the text makes a later ShowText with the same string count as new and rebuild it.
    m_TextString = null;

    // Before any text was shown there is no background to shrink. The text node is kept; shrinking
    // to phase 0 disables the renderer, which hides the whole flag.
    if (m_Image.IsNotNULL())
    {
      UpdateFlagSize(1f, 0f, _FadeTime);
    }
  }

  private void UpdateMesh()
  {
    if (m_MeshFilter.sharedMesh == null)
    {
      m_MeshFilter.sharedMesh = new Mesh();
    }

    if (m_Image.IsNULL() || m_Image.Mesh == null)
    {
      m_MeshFilter.sharedMesh.Clear();
      return;
    }

    // The flag mesh reuses the background image's geometry. UVs are remapped so each vertex
    // samples the pixel where it was drawn: image x 256, vertex x 0, width 512 gives u = 1 -
    // 256/512 = 0.5.
    var vertices = m_Image.Mesh.vertices.ToList();
    var uvs = m_Image.Mesh.uv.ToList();
    var normals = m_Image.Mesh.normals.ToList();

    for (int i = 0; i < vertices.Count; i++)
    {
      uvs[i] = new Vector2(
          1 - (m_Image.Rect.x + vertices[i].x) / m_RenderTexture.width,
          1 - (m_Image.Rect.y + vertices[i].y) / m_RenderTexture.height
          );

      // Pixel positions become local units through m_Scale, matching the gizmo square.
      vertices[i] *= m_Scale;
      normals[i] = Vector3.back;
    }

    // Clearing before assigning keeps Unity from checking the old triangles against a new, smaller
    // vertex array.
    m_MeshFilter.sharedMesh.Clear();
    m_MeshFilter.sharedMesh.vertices = vertices.ToArray();
    m_MeshFilter.sharedMesh.uv = uvs.ToArray();
    m_MeshFilter.sharedMesh.normals = normals.ToArray();
    m_MeshFilter.sharedMesh.colors = m_Image.Mesh.colors;
    m_MeshFilter.sharedMesh.triangles = m_Image.Mesh.triangles;
  }

  private void OnDestroy()
  {
    // A nonzero id means Init registered the group and layout, so both are removed here.
    if (m_CurrentLayout != 0)
    {
      UIRender.UnregisterGroup(m_LayoutRoot, m_CurrentLayout);
      UIRender.UnregisterLayout(m_CurrentLayout);
    }

    if (m_LayoutRoot.IsNotNULL())
    {
      m_LayoutRoot.Remove();
    }

    if (m_RenderTexture != null)
    {
      m_RenderTexture.Release();
    }
  }

  private void OnDrawGizmosSelected()
  {
    // Outlines in the Scene view the square the render texture covers, 512 times m_Scale wide and
    // centred on the object.
    float halfSize = m_RenderTextureSize * m_Scale * 0.5f;

    Vector3 c1 = transform.TransformPoint(new Vector3(-halfSize, -halfSize, 0));
    Vector3 c2 = transform.TransformPoint(new Vector3(-halfSize, halfSize, 0));
    Vector3 c3 = transform.TransformPoint(new Vector3(halfSize, halfSize, 0));
    Vector3 c4 = transform.TransformPoint(new Vector3(halfSize, -halfSize, 0));

    Gizmos.DrawLine(c1, c2);
    Gizmos.DrawLine(c2, c3);
    Gizmos.DrawLine(c3, c4);
    Gizmos.DrawLine(c4, c1);
  }

  private void CreateFlagBg(float _Phase)
  {
    var textSize = m_TextSize;
    // The rect starts at the centre of the image root and its width grows with the phase: a text
    // 200 wide at phase 0.5 gives a width of 100.
    var flagRect = new Rect(
        m_ImageRoot.RectInLCS.width / 2f, m_ImageRoot.RectInLCS.height / 2f, textSize.x * _Phase, textSize.y);

    // The image is created on the first call; later calls only resize it.
    if (m_Image.IsNULL())
    {
      m_Image = UISplineImage.Create(m_ImageRoot, "image", flagRect, UIRender.GetStyle("tcpoker_combination_flag_curved"),
          m_Spline);
    }
    else
    {
      m_Image.Rect = flagRect;
    }
  }

  private Vector2 CreateFlagText(string _Text)
  {
    // Only one curved text node exists at a time; the old one is removed before a new one is
    // built.
    if (m_Text.IsNotNULL())
    {
      m_Text.Remove();
    }

    var textSize = m_Style.CalcScreenSize(_Text, m_Spline.Length, true);
    var textRect = new Rect(m_LayoutRoot.RectInLCS.width / 2f, m_LayoutRoot.RectInLCS.height / 2f, textSize.x, textSize.y);

    m_Text = UICurvedText.Create(m_LayoutRoot, "curved_text", textRect, _Text, m_Style, m_Spline);
    // The colour attribute is replaced together with the text, so fades act on the current text.
    m_Text.EnableAttribute(m_FadeTextAttribute = new UIAttributeColor(m_Text));

    return textSize;
  }

  private void UpdateTextColor(float _Alpha, float _Duration)
  {
    // A running fade is stopped first so that two fades never write the colour together.
    if (m_FadeTextAnimation != null)
    {
      StopCoroutine(m_FadeTextAnimation);
    }

    if (m_FadeTextAttribute == null)
    {
      return;
    }

    var colorTo = new Color(1f, 1f, 1f, _Alpha);

    // Zero or negative durations, including the default -1, apply the colour at once.
    if (_Duration <= 0)
    {
      m_FadeTextAttribute.Value = colorTo;
      m_WillRender = true;
      return;
    }

    // Fading from the current colour lets an interrupted fade continue without a jump.
    var colorFrom = m_FadeTextAttribute.Value;

    m_FadeTextAnimation = StartCoroutine(Coroutines.Update(
        p =>
        {
          m_FadeTextAttribute.Value = Color.Lerp(colorFrom, colorTo, p);
          m_WillRender = true;
        }, _Duration));
  }

  private void UpdateFlagSize(float _From, float _To, float _Duration)
  {
    // A running resize is stopped so that only the newest one drives the phase.
    if (m_UpdateFlagSizeAnimation != null)
    {
      StopCoroutine(m_UpdateFlagSizeAnimation);
    }

    if (_Duration <= 0)
    {
      SetBackgroundPhase(_To);
      return;
    }

    m_UpdateFlagSizeAnimation = StartCoroutine(Coroutines.Update(
        p => { SetBackgroundPhase(Mathf.Lerp(_From, _To, p)); }, _Duration));
  }

  private void SetBackgroundPhase(float _Phase)
  {
    CreateFlagBg(_Phase);
    // The renderer is off exactly when the flag is fully shrunk.
    m_MeshRenderer.enabled = !Mathf.Approximately(0, _Phase);
    m_WillRender = true;
  }

  private void LateUpdate()
  {
    if (m_WillRender)
    {
      m_WillRender = false;
      UpdateMesh();
      UIRender.RenderLayout(m_CurrentLayout, false);
    }
  }
}
