/*
 * Creates an item effect scaled by rect width over FX_ITEM_SIZE, e.g. a 300-wide rect gives scale
 * 2.
 */
using UnityEngine;

public class UISlotsItemFX : UISlotsFX
{
	protected const int FX_ITEM_SIZE = 150;
	public UISlotsItemFX()
	{
	}

	public static UISlotsItemFX Create(UINode _Group, string _ID, Rect _Rect, string _FXID)
	{
		UISlotsItemFX instance = UITools.CreateObject<UISlotsItemFX>(_Group, _ID);
		instance.Create(_Rect, _FXID, _Rect.width / FX_ITEM_SIZE, 10);
		return instance;
	}
}
