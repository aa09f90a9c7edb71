/*
 * Draws a desk sign showing the minimum and maximum bets into a 512×512 render texture once, and
 * shows it on a mesh through the _TextTex property block entry. Init builds the UI tree and
 * registers it as a layout. The next LateUpdate draws it, and the one after frees the tree and the
 * layout. The texture stays on the renderer until OnDestroy releases it.
 */
using UnityEngine;

public class GUIDeskInfo : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer m_Renderer;
	
	private Texture m_Texture;
	private MaterialPropertyBlock m_PropertyBlock;

	private UIDeskTablo m_Tablo;
	private RenderTexture m_RenderTexture;

	private int m_LayoutID;
	private bool m_LayoutRendered;

	private double m_MinBet;
	private double m_MaxBet;

	private Texture m_BgTexture;

	protected void Init(double _MinBet, double _MaxBet)
	{
		m_BgTexture = ResourceManager.Load<Texture2D>("Desk_Tablo_BG");
		m_MinBet = _MinBet;
		m_MaxBet = _MaxBet;
		
		m_Renderer.gameObject.SetActive(true);
		
		if (m_PropertyBlock == null)
		{
			m_PropertyBlock = new MaterialPropertyBlock();
		}
		
		// Clearing drops entries set by an earlier Init. SetupMainText must run before SetTexture
		// because it creates the render texture.
		m_PropertyBlock.Clear();

		SetupMainText();
		
		m_PropertyBlock.SetTexture("_TextTex", m_RenderTexture);
		
		m_Renderer.SetPropertyBlock(m_PropertyBlock);
		m_LayoutRendered = false;
	}

	private void SetupMainText()
	{
		if (ExtensionUINode.IsNULL(m_Tablo))
		{
			m_Tablo = UIDeskTablo.Create(null, "blacktext_tablo", new Rect(0, 0, 512, 512), m_MinBet, m_MaxBet, UIRender.GetStyle("desk_tablo_maintext"), m_BgTexture);
		}
		
		m_RenderTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32);
		
		m_LayoutID = UIRender.RegisterLayout(m_RenderTexture);
		UIRender.RegisterGroup(m_Tablo, m_Tablo.RectInWCS, UIPriority.Normal, m_LayoutID);
	}
	
	private void FreeResources()
	{
		if (ExtensionUINode.IsNotNULL(m_Tablo))
		{
			UIRender.UnregisterGroup(m_Tablo, m_LayoutID);
			UIRender.UnregisterLayout(m_LayoutID);
			m_Tablo.Remove();
			m_Tablo = null;
			Resources.UnloadUnusedAssets();
		}
	}
	
	private void LateUpdate()
	{
		// Once freed, m_Tablo is null, so later FreeResources calls do nothing.
		if (m_LayoutRendered)
		{
			FreeResources();
		}

		if (!m_LayoutRendered && ExtensionUINode.IsNotNULL(m_Tablo))
		{
			m_LayoutRendered = true;

			UIRender.RenderLayout(m_LayoutID, false);
			m_PropertyBlock.SetTexture("_TextTex", m_RenderTexture);
			m_Renderer.SetPropertyBlock(m_PropertyBlock);
		}
	}
	
	protected virtual void OnDestroy()
	{
		FreeResources();

		if (m_RenderTexture != null)
		{
			m_RenderTexture.Release();
		}
		
		if (m_PropertyBlock != null)
		{
			m_PropertyBlock.Clear();
		}
	}
}
