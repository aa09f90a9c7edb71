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
