/*
 * Shows the localized, upper-cased name of the current card combination on a background, hiding
 * itself otherwise. Create builds the background and label hidden. Show activates the node only
 * when the combination changes, and Hide resets the stored value to None.
 */
using UnityEngine;

public class UICardCombinationLabel : UICombinationLabel
{
    private UIText m_Label;

    public override void Show(CardCombination _Combination)
    {
        // A repeated Show with the same value does nothing. Because Hide resets Combination to
        // None, a later Show of any other value makes the node visible again.
        if (_Combination == Combination)
        {
            return;
        }

        Combination = _Combination;
        gameObject.SetActive(true);

        if (m_Label.IsNotNULL())
        {
            m_Label.Text = Combination.ToLocalizedName().ToUpperInvariant();
        }
    }

    public override void Hide()
    {
        Combination = CardCombination.None;
        gameObject.SetActive(false);
    }

    protected override void Create(Rect _Rect, PokerBase _Poker)
    {
        base.Create(_Rect, _Poker);
        UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("card_combination"));
        m_Label = UIText.Create(this, "label", RectInLCS, string.Empty, UIRender.GetStyle("card_combination"));
        gameObject.SetActive(false);
    }
}
