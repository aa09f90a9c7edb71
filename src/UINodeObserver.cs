using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A behaviour that others can watch: everything it observes is told when it is destroyed, so a
/// dialog or pool owned by a node or screen goes away with its owner.
/// </summary>
public class UINodeObserver : MonoBehaviour
{
	private readonly List<INodeObservable> m_Observables = new List<INodeObservable>();

	/// <summary>
	/// Creates a root node (no parent) that is removed when the holder is destroyed; a null
	/// holder leaves the node to its own life.
	/// </summary>
	public static T Create<T>(UINodeObserver _Holder, string _ID) where T : UINode
	{
		T node = UITools.CreateObject<T>(null, _ID);

		if (_Holder != null)
		{
			_Holder.Observe(node);
		}

		return node;
	}

	/// <summary>
	/// A node from the pool, linked under the parent.
	/// </summary>
	protected static T CreateObject<T>(UINode _Parent, string _ID) where T : UINode
	{
		return UITools.CreateObject<T>(_Parent, _ID);
	}

	/// <summary>
	/// Null checks that see a destroyed engine object as null.
	/// </summary>
	protected bool IsNULL(object _Object)
	{
		return ExtensionUINode.IsNULL(_Object);
	}

	protected bool IsNotNULL(object _Object)
	{
		return ExtensionUINode.IsNotNULL(_Object);
	}

	protected bool IsEqual(object _Object, object _Other)
	{
		return ExtensionUINode.IsEqual(_Object, _Other);
	}

	protected bool IsNotEqual(object _Object, object _Other)
	{
		return ExtensionUINode.IsNotEqual(_Object, _Other);
	}

	/// <summary>
	/// Whether this node draws with a VIP suffix forced on it (its own or inherited).
	/// </summary>
	public bool HasVipSuffix()
	{
		UINode node = this as UINode;
		UIAttributeForceSuffix attribute = node != null ? node.GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix : null;
		return attribute != null && (attribute.Suffix & (UISuffix.VIP | UISuffix.Vip2)) != 0;
	}

	public void Observe(INodeObservable _Observable)
	{
		if (_Observable != null && !m_Observables.Contains(_Observable))
		{
			m_Observables.Add(_Observable);
		}
	}

	public void Unobserve(INodeObservable _Observable)
	{
		m_Observables.Remove(_Observable);
	}

	/// <summary>
	/// Tells every observed object, in the order they were added, from a copy of the list, so an
	/// object may unobserve while it is told.
	/// </summary>
	protected virtual void OnDestroy()
	{
		INodeObservable[] observables = m_Observables.ToArray();
		m_Observables.Clear();

		foreach (INodeObservable observable in observables)
		{
			observable.OnDestroyObserver();
		}
	}
}
