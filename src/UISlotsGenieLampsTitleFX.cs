/*
 * Creates a named effect and, when its prefab carries a SlotsGenieLampsTitleFX with a title node,
 * places a styled text label with the given title under that node.
 */
using UnityEngine;

public class UISlotsGenieLampsTitleFX : UISlotsFX
{
	private const float TITLE_HEIGHT = 80f;
	public UISlotsGenieLampsTitleFX()
	{
	}

	public static UISlotsGenieLampsTitleFX Create(UINode _Group, string _ID, Rect _Rect, string _FXID, string _Title, float _Scale = 1f)
	{
		UISlotsGenieLampsTitleFX instance = UITools.CreateObject<UISlotsGenieLampsTitleFX>(_Group, _ID);
		instance.Create(_Rect, _FXID, _Title, _Scale);
		return instance;
	}

	private void Create(Rect _Rect, string _FXID, string _Title, float _Scale = 1f)
	{
		Create(_Rect, _FXID, _Scale, 10);
		SlotsGenieLampsTitleFX flareFX = FXNode.GetComponent<SlotsGenieLampsTitleFX>();
		// Without the component, AttachNode is passed null and the label step below is skipped.
		UINode titleNode = UITools.AttachNode<UINode>(flareFX != null ? flareFX.TitleNode : null);
		if (titleNode.IsNotNULL())
		{
			// The label spans the full effect width, centred on the node, and covers y from
			// -TITLE_HEIGHT to 0.
			UIText.Create(titleNode, "title_label", new Rect(-_Rect.width / 2F, -TITLE_HEIGHT, _Rect.width, TITLE_HEIGHT), _Title, UIRender.GetStyle("slots_genies_bonus_genie_lamps_title"));
		}
	}
}
