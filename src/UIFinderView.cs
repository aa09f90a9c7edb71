/*
 * Base finder view that builds its rect and then keeps the given objects list.
 */
using UnityEngine;

public abstract class UIFinderView : UINode
{
    protected UIObjectsList m_List;

	protected virtual void Create(Rect _Rect, UIObjectsList _List)
	{
		Create(_Rect);

	    m_List = _List;
	}
}
