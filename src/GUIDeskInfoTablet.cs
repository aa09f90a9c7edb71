/*
 * Base for a tablet that draws a 256×256 UI tree into a render texture shown as the mesh's
 * _MainTex. Init builds the background and the subclass content, registers the layout, and leaves
 * the first draw to the next LateUpdate. OnEnable redraws once content exists. OnDestroy
 * unregisters, removes and releases everything before calling the DoDestroy hook.
 */
using UnityEngine;

public abstract class GUIDeskInfoTablet : MonoBehaviour
{
	private RenderTexture m_RenderTexture;

	private UINode m_UIContent;

	/// <summary>
	/// Zero means no layout has been registered yet, so OnDestroy skips unregistering.
	/// </summary>
	private int m_CurrentLayout = 0;
	private bool m_NeedRenderLayout = false;

	protected abstract void CreateUI(UINode _Group, Rect _Rect);
	
	#region MonoBehaviour
	
	private void LateUpdate()
	{
		if (m_NeedRenderLayout)
		{
			RenderLayout();
			m_NeedRenderLayout = false;
		}
	}
	
	private void OnDestroy()
	{
		if (m_CurrentLayout != 0)
		{
			UIRender.UnregisterGroup(m_UIContent, m_CurrentLayout);
			UIRender.UnregisterLayout(m_CurrentLayout);
		}

		if (ExtensionUINode.IsNotNULL(m_UIContent))
		{
			m_UIContent.Remove();
		}
		
		if (m_RenderTexture != null)
		{
			m_RenderTexture.Release();
		}
		DoDestroy();
	}

	private void OnEnable()
	{
		if (ExtensionUINode.IsNotNULL(m_UIContent))
		{
			RenderLayout();
		}
	}
	
	#endregion
	#region Methods
	
	protected virtual void CreateBackground(UINode _Group, Rect _Rect)
	{
		UIImage.Create
		(
			_Group,
			"tablo_bg",
			_Rect,
			UIRender.GetStyle("gui_desk_bg")
		);
	}
	
	protected void Init()
	{
		m_RenderTexture = new RenderTexture(256, 256, 0);

		MaterialPropertyBlock block = new MaterialPropertyBlock();
		block.SetTexture("_MainTex", m_RenderTexture);

		gameObject.GetComponent<MeshRenderer>().SetPropertyBlock(block);

		Rect rect = new Rect(0, 0, 256, 256);
		m_UIContent = UINode.Create(null, "tablo", rect, false);

		CreateBackground(m_UIContent, m_UIContent.RectInLCS);

		Rect layoutRect = new Rect(0, 0, 256, 159);
		// Subclass content gets a 256×159 area at the origin, while the background fills the whole
		// 256×256 node.
		CreateUI(m_UIContent, layoutRect);

		m_CurrentLayout = UIRender.RegisterLayout(m_RenderTexture);
		UIRender.RegisterGroup(m_UIContent, m_UIContent.RectInWCS, UIPriority.Normal, m_CurrentLayout);
		m_NeedRenderLayout = true;
	}
	
	protected void RenderLayout()
	{
		UIRender.RenderLayout(m_CurrentLayout, false);
		OnRendered();
	}

	protected virtual void OnRendered()
	{
	}

	protected virtual void DoDestroy()
	{
	}

	#endregion
}
