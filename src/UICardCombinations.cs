/*
 * Stacks one row per CardCombinationInfo in equal slices and keys each row by its combination
 * type. Highlighting a type resets every row, dims the others and highlights the chosen one. When
 * only StraightFlush is present, RoyalFlush is also mapped to that same row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICardCombinations : UINode
{
  private readonly Dictionary<CardCombination, UICardCombination> m_CardCombinations = new Dictionary<CardCombination, UICardCombination>();
  private List<CardCombinationInfo> m_CombinationsInfo;
  private UICardCombination.CardFactoryMethod m_CardFactoryMethod;
  private float m_CardAspect;
  private float m_HorizontalSpacing;

  public UICardCombinations()
  {
  }

  public static UICardCombinations Create(UINode _Group, string _ID, Rect _Rect, List<CardCombinationInfo> _Combinations, UICardCombination.CardFactoryMethod _CardFactoryMethod, float _CardAspect, float _HorizontalSpacing)
  {
    UICardCombinations uiCardCombinations = UITools.CreateObject<UICardCombinations>(_Group, _ID);
    uiCardCombinations.Create(_Rect, _Combinations, _CardFactoryMethod, _CardAspect, _HorizontalSpacing);
    return uiCardCombinations;
  }

  public void HighlightCombination(CardCombination _Combination)
  {
    // Unknown types are ignored. Rows are reset first so a previous highlight does not linger.
    if (!this.m_CardCombinations.ContainsKey(_Combination))
      return;
    this.RevertToNormalState();
    UICardCombination chosenCombination = this.m_CardCombinations[_Combination];
    // The comparison is by identity. When RoyalFlush is aliased, the StraightFlush row appears
    // twice in Values, so it can be dimmed twice or skipped twice.
    foreach (UICardCombination otherCombination in this.m_CardCombinations.Values.Where<UICardCombination>(_CardCombination => ExtensionUINode.IsNotEqual(_CardCombination, chosenCombination)))
      otherCombination.Dim();
    chosenCombination.Highlight();
  }

  public void RevertToNormalState()
  {
    foreach (UICardCombination cardCombination in this.m_CardCombinations.Values)
      cardCombination.RevertToNormalState();
  }

  public void ResetCombinationCards()
  {
    foreach (CardCombinationInfo combinationsInfo in this.m_CombinationsInfo)
    {
      // Every Type was added during Create, so the lookup finds a row for each entry.
      UICardCombination cardCombination = this.m_CardCombinations[combinationsInfo.Type];
      if (ExtensionUINode.IsNotNULL((UINode) cardCombination))
        cardCombination.UpdateCards(combinationsInfo.Cards);
    }
  }

  public void UpdateCombinationCards(CardCombination _Combination, List<CardInfo> _Cards)
  {
    if (!this.m_CardCombinations.ContainsKey(_Combination))
      return;
    this.m_CardCombinations[_Combination].UpdateCards(_Cards);
  }

  protected void Create(Rect _Rect, List<CardCombinationInfo> _Combinations, UICardCombination.CardFactoryMethod _CardFactoryMethod, float _CardAspect, float _HorizontalSpacing)
  {
    this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    base.Create(_Rect);
    this.m_CombinationsInfo = _Combinations;
    this.m_CardFactoryMethod = _CardFactoryMethod;
    this.m_CardAspect = _CardAspect;
    this.m_HorizontalSpacing = _HorizontalSpacing;
    // Each row gets an equal share of the height. With an empty list, the loop does not run.
    float _Height = this.RectInLCS.height / (float) this.m_CombinationsInfo.Count;
    for (int _Index = 0; _Index < this.m_CombinationsInfo.Count; ++_Index)
    {
      CardCombinationInfo combinations = this.m_CombinationsInfo[_Index];
      UICardCombination _CardCombination = this.CreateCombination(_Index, _Height, combinations);
      // A duplicate Type in the input makes Add throw.
      this.m_CardCombinations.Add(combinations.Type, _CardCombination);
    }
    if (!this.m_CardCombinations.ContainsKey(CardCombination.StraightFlush) || this.m_CardCombinations.ContainsKey(CardCombination.RoyalFlush))
      return;
    // Both keys point to one row, so highlighting or updating either type affects the
    // StraightFlush row.
    this.m_CardCombinations.Add(CardCombination.RoyalFlush, this.m_CardCombinations[CardCombination.StraightFlush]);
  }

  private UICardCombination CreateCombination(
    int _Index,
    float _Height,
    CardCombinationInfo _Combination)
  {
    // Leaves a 1-unit gap above and below each row. For example, a height of 50 at index 2 gives y
    // 101 and a height of 48. Even rows get the alternate flag.
    return UICardCombination.Create(this, "combination", new Rect(0.0f, (float) ((double) _Index * (double) _Height + 1.0), this.RectInLCS.width, (float) ((double) _Height - 1.0 - 1.0)), _Combination, this.m_CardFactoryMethod, _Index % 2 == 0, this.m_CardAspect, this.m_HorizontalSpacing);
  }
}
