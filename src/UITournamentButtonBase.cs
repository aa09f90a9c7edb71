using System;
using UnityEngine;

/// <summary>
/// A tournament tile for one tournament of a kind; as a banner it stands outside the tournament
/// list.
/// </summary>
public abstract class UITournamentButtonBase<T> : UITournamentButton where T : class
{
	protected T m_Tournament;
	protected bool m_IsBanner;

	protected void Create(Rect _Rect, T _Tournament, bool _ItIsBanner, Action _Close)
	{
		m_Tournament = _Tournament;
		m_IsBanner = _ItIsBanner;
		Create(_Rect, _Close);
	}
}
