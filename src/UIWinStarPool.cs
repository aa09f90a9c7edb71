/*
 * Keeps UIWinStar objects in one pool under a single key so they can be reused. Get takes a pooled
 * star or creates one, then renames it and calls Reinit, so each returned star gets a fresh random
 * position and style; Recycle passes the star to the pool's Remove.
 */
using UnityEngine;


public static class UIWinStarPool
{
	const string POOL_KEY = "winstar";

	static UIElementsPool<UIWinStar> m_Pool;

	static UIElementsPool<UIWinStar> Pool { get { return (m_Pool = m_Pool ?? new UIElementsPool<UIWinStar>()); } }

	public static UIWinStar Get(UINode _Group, string _ID, Rect _Rect, UISize _Starsize, float _WidthFactor = 0.025f, UIStyle _Style = null, float _ShowTime = 0.5f)
	{
		_Style = _Style ?? UIRender.GetStyle("game_opponent_start");
		UIWinStar result = Pool.GetOrCreate(POOL_KEY, _Group, () => { return UIWinStar.Create(_Group, _ID, _Rect, _Starsize, _WidthFactor, _Style, _ShowTime); });
		result.name = _ID;
		result.Reinit(_Rect, _Starsize, _WidthFactor, _Style, _ShowTime);

		return result;
	}

	public static void Recycle(UIWinStar _Star)
	{
		Pool.Remove(POOL_KEY, _Star);
	}

}
