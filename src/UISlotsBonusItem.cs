using System.Collections;
using UnityEngine;

/// <summary>
/// An item the player picks in a bonus game, drawn from styles: the active look until it is picked
/// or opened, then its reward in glyphs. A picked item shows its reward in the active glyphs with a
/// pop; an opened one (not picked, shown at the end) in the inactive glyphs, smaller and later.
/// </summary>
public abstract class UISlotsBonusItem : UINode, IUISlotsBonusItem
{
	#region -------------------------------------------- Constants

	private const string SELECT_FX = "slots_bonus_select_fx";
	private const string IDLE_FX = "slots_bonus_idle_fx";
	private const string ACTIVE_GLYPH = "slots_bonus_gold_glyph_";
	private const string INACTIVE_GLYPH = "slots_bonus_black_glyph_";

	private const float CLAIM_DURATION = 0.45f;
	private const float OPEN_DELAY = 0.5f;
	private const float OPEN_DURATION = 0.3f;
	private const float OPEN_SCALE = 0.8f;

	#endregion

	#region -------------------------------------------- IUISlotsBonusItem

	public int Index { get; private set; }

	public virtual void Reset(int _Index)
	{
		Index = _Index;
	}

	public abstract void Show(float _Delay = 0f);

	public abstract void Claim(SlotsRewardInfo _RewardInfo);

	public abstract void Open(SlotsRewardInfo _RewardInfo);

	#endregion

	#region -------------------------------------------- Helpers of the items

	/// <summary>
	/// The reward as it is written on the item: the win, or "+N#" for N more reveals, "#" being
	/// the reveal glyph.
	/// </summary>
	protected string GetRewardLabel(SlotsRewardInfo _RewardInfo)
	{
		if (_RewardInfo == null)
			return string.Empty;
		if (_RewardInfo.ExtraReveals > 0)
			return "+" + _RewardInfo.ExtraReveals + "#";
		return Utility.ToDisplayCurrencyString(_RewardInfo.Payout, true);
	}

	protected virtual UIStyle GetActiveGlyph(string _Symbol)
	{
		return UIRender.GetStyle(ACTIVE_GLYPH + UICustomText.GetSymbolName(_Symbol));
	}

	protected virtual UIStyle GetInactiveGlyph(string _Symbol)
	{
		return UIRender.GetStyle(INACTIVE_GLYPH + UICustomText.GetSymbolName(_Symbol));
	}

	/// <summary>
	/// The rect of the inactive sprite at the scale the active sprite takes to fit _Size, centred.
	/// </summary>
	protected Rect CalcInactiveRect(Vector2 _Size, UIStyle _ActiveStyle, UIStyle _InactiveStyle)
	{
		UISize active = _ActiveStyle.SpriteSize;
		UISize inactive = _InactiveStyle.SpriteSize;
		float scale = Mathf.Max(active.width / _Size.x, active.height / _Size.y);
		if (scale <= 0f || float.IsNaN(scale))
			return new Rect(Vector2.zero, _Size);

		Vector2 size = new Vector2(inactive.width / scale, inactive.height / scale);
		return new Rect((_Size - size) / 2f, size);
	}

	protected UISlotsFX CreateSelectFX(UINode _Group, Vector2 _Offset, float _Scale = 1f)
	{
		UISlotsFX fx = UISlotsFX.Create(_Group, "select_fx", OffsetRect(_Group, _Offset), SELECT_FX, _Scale);
		fx.Play(() => { if (fx.IsNotNULL()) fx.Remove(); });
		return fx;
	}

	protected UISlotsFX CreateIdleFX(UINode _Group, Vector2 _Offset, float _Scale = 1f)
	{
		UISlotsFX fx = UISlotsFX.Create(_Group, "idle_fx", OffsetRect(_Group, _Offset), IDLE_FX, _Scale);
		fx.IsLoop = true;
		fx.Play();
		return fx;
	}

	private static Rect OffsetRect(UINode _Group, Vector2 _Offset)
	{
		Rect rect = _Group.RectInLCS;
		rect.position += _Offset;
		return rect;
	}

	#endregion

	#region -------------------------------------------- Routines

	/// <summary>
	/// The picked item: the active look goes and the reward pops up past full size and back.
	/// </summary>
	protected IEnumerator ClaimRoutine(UINode _ActiveNode, UINode _PayoutPivot)
	{
		if (_PayoutPivot.IsNotNULL())
			_PayoutPivot.transform.localScale = new Vector3(0.01f, 0.01f, 1f);

		if (_ActiveNode.IsNotNULL())
			StartCoroutine(Coroutines.ScaleCustom(_ActiveNode.transform, Vector3.one, new Vector3(0f, 0f, 1f), CLAIM_DURATION, EaseFunction.EaseInBack));

		if (_PayoutPivot.IsNotNULL())
			yield return Coroutines.ScaleCustom(_PayoutPivot.transform, new Vector3(0.01f, 0.01f, 1f), Vector3.one, CLAIM_DURATION, EaseFunction.EaseOutBack);

		if (_ActiveNode.IsNotNULL())
			_ActiveNode.gameObject.SetActive(false);
	}

	/// <summary>
	/// An item not picked: after a pause it dims and its reward grows to a smaller size.
	/// </summary>
	protected IEnumerator OpenRoutine(UINode _ActiveNode, UINode _PayoutPivot)
	{
		if (_PayoutPivot.IsNotNULL())
		{
			_PayoutPivot.gameObject.SetActive(true);
			_PayoutPivot.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		}

		yield return new WaitForSeconds(OPEN_DELAY);

		if (_ActiveNode.IsNotNULL())
			_ActiveNode.SetAlpha(0.5f);

		if (_PayoutPivot.IsNotNULL())
			yield return Coroutines.ScaleCustom(_PayoutPivot.transform, new Vector3(0.01f, 0.01f, 1f), new Vector3(OPEN_SCALE, OPEN_SCALE, 1f), OPEN_DURATION, EaseFunction.EaseOutQuad);
	}

	/// <summary>
	/// Scales an effect from _From to _To and hides it when it ends at zero.
	/// </summary>
	protected IEnumerator FXScaleRoutine(UISlotsFX _FX, float _From, float _To, float _Duration)
	{
		if (_FX.IsNULL())
			yield break;

		yield return Coroutines.ScaleCustom(_FX.transform, new Vector3(_From, _From, 1f), new Vector3(_To, _To, 1f), _Duration, EaseFunction.EaseOut);

		if (_FX.IsNotNULL() && _To <= 0f)
			_FX.gameObject.SetActive(false);
	}

	#endregion
}
