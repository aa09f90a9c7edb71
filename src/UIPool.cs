/*
 * Speeds up creating UI nodes by keeping one inactive prototype per type in
 * UIPoolPrebuild.CachedTypes and cloning it on request. Types without a prototype, and any request
 * while GameManager.IsClosing, fall back to UITools.CreateObject. The dictionary is static, filled
 * in Awake and emptied in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPool : MonoBehaviour {

	[AttributeUsage(AttributeTargets.Class)]
	public class PoolType : System.Attribute
	{
		public PoolType () {}

		public static PoolType Get (Type _Type) {
			// Attributes inherited from base types are ignored; the first match is returned, or
			// null if there is none.
			object[] attributes = _Type.GetCustomAttributes(typeof(PoolType), false);
			if (attributes != null && attributes.Length > 0) {
				return attributes[0] as PoolType;
			}
			return null;
		}
	}

	private class PoolData {
		private Type m_Type;
		private GameObject m_Reference;

		public PoolData (Type _Type) {
			m_Type = _Type;
			m_Reference = UITools.CreateObject(m_Type).gameObject;
			// The prototype stays inactive; each clone is activated right after Instantiate.
			m_Reference.SetActive(false);
		}

		public UINode CreateObject () {
			UINode node = UnityEngine.Object.Instantiate(m_Reference).GetComponent<UINode>();
			node.gameObject.SetActive(true);
			return node;
		}
	}

	private static Dictionary<Type, PoolData> m_Pool = new Dictionary<Type, PoolData>();

	private void Awake () {
		foreach (Type type in UIPoolPrebuild.CachedTypes) {
			// Dictionary.Add throws on a duplicate key, so a type listed twice, or a second Awake
			// before OnDestroy, throws ArgumentException.
			m_Pool.Add(type, new PoolData(type));
		}
	}
	
	private void OnDestroy () {
		DoDestroy();
	}

	private void DoDestroy () {
		m_Pool.Clear();
	}

	public static T CreateObject<T>() where T : UINode {
		PoolData pool = null;
		if (!GameManager.IsClosing && m_Pool.TryGetValue(typeof(T), out pool)) {
			return pool.CreateObject() as T;
		}
		return UITools.CreateObject<T>();
	}
}
