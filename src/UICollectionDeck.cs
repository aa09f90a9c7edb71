/*
 * Draws one collection deck badge. When the deck is not achieved, it shows a background image and
 * the type name. The foreground holds a wreath, a back card tilted 10 degrees and a front card
 * label showing the card value, and it is active only when achieved. Create positions the node at
 * the given rect's centre and then re-centres its local rect, so every child rect is computed
 * around that centre.
 */
using UnityEngine;

public class UICollectionDeck : UINode 
{
	public static UICollectionDeck Create(UINode _Group, string _ID, Rect _Rect, CollectionType _Type, CardValue _CardValue, bool _Achieved)
    {
		UICollectionDeck newComponent = UITools.CreateObject<UICollectionDeck>(_Group, _ID);
        newComponent.Create(_Rect, _Type, _CardValue, _Achieved);
        return newComponent;
    }
	private void Create(Rect _Rect, CollectionType _Type, CardValue _CardValue, bool _Achieved)
    {
		base.Create(new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height));
        RectInLCS = new Rect(-_Rect.width / 2, -_Rect.height / 2, _Rect.width, _Rect.height);
		UIStyle deckStyle = UIRender.GetStyle("collection_completed_bg");
		UIStyle wreathStyle = ExtensionCollectionType.GetWreathStyle(_Type);
		UIStyle cardStyle = ExtensionCollectionType.GetCardStyle(_Type);
		string nameType = ExtensionCollectionType.GetTypeName(_Type, true);
		float textHeight = 26;
		UISize cardSize = deckStyle.SpriteSize;
		// The image and the 26-high text are stacked and centred together. For a sprite height of
		// 100, the image spans centre - 63 to centre + 37.
		Rect deckImageRect = new Rect(RectInLCS.center.x - cardSize.width / 2, RectInLCS.center.y - (cardSize.height + textHeight) / 2, cardSize.width, cardSize.height);
		// The text starts at centre + (h - 26) / 2, which is exactly the image's bottom edge; with
		// h = 100 that is centre + 37.
		Rect deckTextRect = new Rect(RectInLCS.x, RectInLCS.center.y + (cardSize.height - textHeight) / 2, RectInLCS.width, textHeight);
		if(!_Achieved)
		{
			UINode deckBG = UINode.Create(this, "anim_bg_root", RectInLCS, true);
			UIImage.Create(deckBG, "image", deckImageRect, deckStyle);
			UIText.Create(deckBG, "text", deckTextRect, nameType.ToUpperInvariant(), UIRender.GetStyle(@"collection_type_completed_bg_text"));
		}
		// The foreground is always built but hidden unless achieved, so the caller can later
		// activate it.
		UINode deckFG = UINode.Create(this, "anim_fg_root", RectInLCS, true);
		UIText.Create(deckFG, "text", deckTextRect, nameType.ToUpperInvariant(), UIRender.GetStyle(@"collection_type_completed_text"));
		deckFG.gameObject.SetActive(_Achieved);
		UINode deckCards = UINode.Create(deckFG, "anim_image_root", deckImageRect, true);
		UISize wreathSize = wreathStyle.SpriteSize;
		UIImage.Create(deckCards, "wreath", new Rect(deckCards.RectInLCS.center.x - wreathSize.width / 2, deckCards.RectInLCS.center.y - wreathSize.height / 2, wreathSize.width, wreathSize.height), wreathStyle);
		// The back card is placed 5 right and 1 down from centre. Its rect is then re-centred on
		// that point and rotated 10 degrees about it.
		UIImage cardBG = UIImage.Create(deckCards, "background_card", new Rect(deckCards.RectInLCS.center.x + 5, deckCards.RectInLCS.center.y - 1, 0.0f, 0.0f), cardStyle);
        cardBG.RectInLCS = new Rect(-deckImageRect.width / 2, -deckImageRect.height / 2, deckImageRect.width, deckImageRect.height);
		cardBG.transform.rotation = Quaternion.Euler(0, 0, 10);
		UILabel.Create(deckCards, "foreground_card", deckCards.RectInLCS, ExtensionCardValue.GetShortName(_CardValue), cardStyle);
    }
}
