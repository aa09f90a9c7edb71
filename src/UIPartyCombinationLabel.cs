/*
 * Shows a party table's hand combination as a badge image with the combination's localized name,
 * in upper case, drawn over it. The node stays inactive until Show receives a combination that
 * differs from the one held, and Hide resets the held combination to None and deactivates the node
 * again.
 */
using UnityEngine;

/// <summary>
/// Combination label of a party table: the party's badge behind the combination's name.
/// </summary>
public class UIPartyCombinationLabel : UICombinationLabel
{
    private UIText m_Label;

    public override void Show(CardCombination _Combination)
    {
        // An unchanged combination returns here, so the label text is not rebuilt. After Hide, a
        // Show of None also returns here and the label stays hidden.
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
        UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("party_card_combination"));
        m_Label = UIText.Create(this, "label", RectInLCS, string.Empty, UIRender.GetStyle("party_card_combination_text"));
        gameObject.SetActive(false);
    }
}
