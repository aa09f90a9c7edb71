/*
 * Manages a global shadow quality level and the shared render targets that shadow receivers draw
 * into. The static constructor creates the receiver list and a singleton instance, whose Awake
 * sets the level to NO_SHADOW. The shadow map is created when shadows are on and a receiver is
 * registered. It is released when the last receiver leaves or shadows are turned off. Receivers
 * call Activate during their pre-render step to render their shadow camera into the shared
 * buffers.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ShadowSystem : MonoBehaviour {
	#region Static Variables

	static ShadowLevelType          m_ShadowsLevel;
	static List<ShadowReceiver>     m_Receivers;
	static RenderTexture            m_ShadowMap;
	static RenderTexture            m_AlphaTex;

	static ShadowSystem() {
		m_Receivers = new List<ShadowReceiver>();
		PluginUtility.CreateSinglton<ShadowSystem>();
	}


	#endregion // Static Variables

	#region Static properties

	public static Boolean IsDisabled { get { return (m_ShadowsLevel == ShadowLevelType.NO_SHADOW || m_ShadowsLevel == ShadowLevelType.UNKNOWN); } }

	public static ShadowLevelType ShadowType {
		get {
			return m_ShadowsLevel;
		}
		set {
			// On hardware without depth render textures only NO_SHADOW is accepted; other values
			// are ignored.
			if (!IsSupport && value != ShadowLevelType.NO_SHADOW)
				return;

			if (value == m_ShadowsLevel)
				return;
			m_ShadowsLevel = value;
			// All level keywords are disabled first, leaving only the one named after the current
			// level enabled.
			foreach (var keyword in Enum.GetNames(typeof(ShadowLevelType)))
				Shader.DisableKeyword(keyword);
			Shader.EnableKeyword(m_ShadowsLevel.ToString());
			// Render targets change only while receivers exist; otherwise the next registration
			// applies the level.
			if (m_Receivers.Count > 0)
				EnableShadows(!IsDisabled);
		}
	}

	public static Boolean IsSupport { get { return SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth); } }
	#endregion // Static properties

	#region MonoBehaviour

	void Awake() {
		var supports = new List<String>();
		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth))
			supports.Add("Depth");
		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8))
			supports.Add("R8");
		if (supports.Count > 0)
			Print.Log("ShadowSystem: Support textures: " + String.Join(", ", supports.ToArray()));
		ShadowType = ShadowLevelType.NO_SHADOW;
	}
	#endregion // MonoBehaviour

	#region Operations

	public static void RegisterReceiver(ShadowReceiver _Receiver) {
		m_Receivers.Add(_Receiver);
		EnableShadows(!IsDisabled);
	}

	public static void UnregisterReceiver(ShadowReceiver _Receiver) {
		m_Receivers.Remove(_Receiver);
		if (m_Receivers.Count == 0)
			EnableShadows(false);
	}

	public static void Activate(ShadowReceiver _Receiver) {
		_Receiver.Target.enabled = true;
		// When both targets exist, the camera writes color to the alpha texture and depth to the
		// shadow map; otherwise it writes to the shadow map alone. The camera is enabled only
		// around this single Render call.
		if (m_ShadowMap != null && m_AlphaTex != null)
			_Receiver.Target.SetTargetBuffers(m_AlphaTex.colorBuffer, m_ShadowMap.depthBuffer);
		else
			_Receiver.Target.targetTexture = m_ShadowMap;
		_Receiver.Target.Render();
		_Receiver.Target.enabled = false;
	}

	static void EnableShadows(Boolean _Enable) {
		if (_Enable) {
			if (m_ShadowMap == null) {
				// A 1024 by 1024 depth-only target with point filtering, published as the global
				// _ShadowMap, while _ShadowAlpha is set to black.
				m_ShadowMap = new RenderTexture(1024, 1024, 16, RenderTextureFormat.Depth);
				m_ShadowMap.filterMode = FilterMode.Point;
				m_ShadowMap.SetGlobalShaderProperty("_ShadowMap");
				Shader.SetGlobalTexture("_ShadowAlpha", Texture2D.blackTexture);
				Print.Log("ShadowSystem: Create render target for shadows");
			}
		}
		else {
			if (m_ShadowMap != null) {
				// Released textures are also set to null, so the next enable creates fresh ones.
				m_ShadowMap.Release();
				Print.Log("ShadowSystem: Destroy depth buffer for shadows");
			}
			m_ShadowMap = null;
			if (m_AlphaTex != null) {
				m_AlphaTex.Release();
				Print.Log("ShadowSystem: Destroy alpha buffer for shadows");
			}
			m_AlphaTex = null;
		}
	}
	#endregion // Operations
}
