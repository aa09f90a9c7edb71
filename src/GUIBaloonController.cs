using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the info balloons of a 3D table, one per world position: a balloon added where one
/// already stands replaces it at once (and then shows at once, so the spot never blinks), any
/// other appears with its fade. Subclasses learn of every balloon that goes through
/// OnBaloonRemoving.
/// </summary>
public abstract class GUIBaloonController : UINode
{
	private class Entry
	{
		public Vector3 Position;
		public GUIInfoBaloon Baloon;
	}

	private readonly List<Entry> m_Baloons = new List<Entry>();

	/// <summary>
	/// _Create builds the balloon; its argument tells whether it replaces one and must show at once.
	/// </summary>
	protected void AddBaloon(Vector3 _Pos, Func<bool, GUIInfoBaloon> _Create)
	{
		GUIInfoBaloon old = FindBaloon(_Pos);
		bool replace = old.IsNotNULL();
		if (replace)
		{
			RemoveBaloon(old, true);
		}

		GUIInfoBaloon baloon = _Create(replace);
		if (baloon.IsNotNULL())
		{
			m_Baloons.Add(new Entry { Position = _Pos, Baloon = baloon });
		}
	}

	/// <summary>
	/// The balloon standing at the position, null if none.
	/// </summary>
	protected GUIInfoBaloon FindBaloon(Vector3 _Pos)
	{
		Prune();
		Entry entry = m_Baloons.FirstOrDefault(_Entry => _Entry.Position == _Pos);
		return entry != null ? entry.Baloon : null;
	}

	/// <summary>
	/// Removes at once, or lets the balloon fade out and remove itself.
	/// </summary>
	protected void RemoveBaloon(GUIInfoBaloon _Baloon, bool _Instant)
	{
		Entry entry = m_Baloons.FirstOrDefault(_Entry => _Entry.Baloon == _Baloon);
		if (entry == null)
		{
			return;
		}

		m_Baloons.Remove(entry);
		OnBaloonRemoving(entry.Position, entry.Baloon);

		if (entry.Baloon.IsNULL())
		{
			return;
		}
		if (_Instant)
		{
			entry.Baloon.Remove();
		}
		else
		{
			entry.Baloon.Disappear();
		}
	}

	protected void RemoveBaloons(Func<GUIInfoBaloon, bool> _Match, bool _Instant)
	{
		foreach (GUIInfoBaloon baloon in m_Baloons.Select(_Entry => _Entry.Baloon).Where(_Match).ToList())
		{
			RemoveBaloon(baloon, _Instant);
		}
	}

	public void RemoveAllBaloons(bool _Instant)
	{
		RemoveBaloons(_Baloon => true, _Instant);
	}

	protected virtual void OnBaloonRemoving(Vector3 _Pos, GUIInfoBaloon _Baloon)
	{
	}

	/// <summary>
	/// Forgets balloons that have removed themselves after fading out.
	/// </summary>
	private void Prune()
	{
		foreach (Entry gone in m_Baloons.Where(_Entry => _Entry.Baloon.IsNULL()).ToList())
		{
			m_Baloons.Remove(gone);
			OnBaloonRemoving(gone.Position, gone.Baloon);
		}
	}
}
