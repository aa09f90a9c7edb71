using System;
using UnityEngine;

/// <summary>
/// Notification content that picks an amount of chips between a minimum and a maximum with a
/// slider (whole chips, the chosen amount shown above it and the limits at its ends), under a
/// banner, with a confirm and a cancel button. Subclasses say what the amount is for.
/// </summary>
public abstract class UIChipsAmountPicker : UIDialogNotificationContent
{
	private const float AMOUNT_HEIGHT = 40f;
	private const float SLIDER_HEIGHT = 50f;
	private const float LIMITS_HEIGHT = 28f;

	private long m_Min;
	private long m_Max;
	private UIText m_AmountText;

	/// <summary>
	/// The amount picked, a whole number of chips within the limits.
	/// </summary>
	public long Amount { get; private set; }

	protected abstract string Title { get; }

	protected virtual string Subtitle { get { return null; } }

	protected abstract string ConfirmText { get; }

	/// <summary>
	/// The amount was confirmed; the dialog closes after.
	/// </summary>
	protected abstract void OnConfirm();

	/// <summary>
	/// The dialog was cancelled; it closes after.
	/// </summary>
	protected abstract void OnCancel();

	/// <summary>
	/// Adds what the subclass shows under the slider into _Rect (from its top); returns the height
	/// used.
	/// </summary>
	protected virtual float CreateExtraContent(Rect _Rect)
	{
		return 0f;
	}

	protected override Action<Rect> CreateBannerNode => delegate(Rect _Rect)
	{
		CreateBanner(this, _Rect, BannerColor.Green, Title, Subtitle);
	};

	protected override Func<Rect, Rect> CreateInnerContentNode => delegate(Rect _Rect)
	{
		// Room for the banner above the picker.
		float y = _Rect.y + 110f;
		m_AmountText = UIText.Create(this, "amount", new Rect(_Rect.x, y, _Rect.width, AMOUNT_HEIGHT), AmountString(Amount), UIRender.GetStyle("notification_title"));
		y += AMOUNT_HEIGHT;

		UISlider.Create(this, "slider", new Rect(_Rect.x + 20f, y, _Rect.width - 40f, SLIDER_HEIGHT), Amount, m_Min, m_Max,
			UIRender.GetStyle("settings_volume_slider_none"), UIRender.GetStyle("settings_volume_thumb"), SetAmount);
		y += SLIDER_HEIGHT;

		UIText.Create(this, "min", new Rect(_Rect.x + 20f, y, _Rect.width / 2f - 20f, LIMITS_HEIGHT), AmountString(m_Min), UIRender.GetStyle("notification_text"));
		UIText.Create(this, "max", new Rect(_Rect.center.x, y, _Rect.width / 2f - 20f, LIMITS_HEIGHT), AmountString(m_Max), UIRender.GetStyle("notification_text"));
		y += LIMITS_HEIGHT;

		y += CreateExtraContent(new Rect(_Rect.x, y, _Rect.width, _Rect.height));
		return new Rect(_Rect.x, _Rect.y, _Rect.width, y - _Rect.y);
	};

	protected override Func<Rect, Rect> CreateTextsNode => null;

	protected override Func<Rect, Rect> CreateButtonsNode => (Rect _Rect) => CreateButtons(this, _Rect, new[]
	{
		new UIContentButton { Text = Language.Get("GENERAL_CANCEL"), Type = UIContentButton.ButtonType.Neutral, Delegate = OnCancel },
		new UIContentButton { Text = ConfirmText, Type = UIContentButton.ButtonType.Positive, Delegate = OnConfirm }
	});

	/// <summary>
	/// Limits in whole chips; the first amount shown is _Default kept within them.
	/// </summary>
	protected void Create(Rect _Rect, Action _Close, long _Min, long _Max, long _Default)
	{
		m_Min = Math.Min(_Min, _Max);
		m_Max = Math.Max(_Min, _Max);
		Amount = Math.Max(m_Min, Math.Min(m_Max, _Default));
		Create(_Rect, _Close);
	}

	private void SetAmount(double _Value)
	{
		Amount = Math.Max(m_Min, Math.Min(m_Max, (long)Math.Round(_Value)));
		if (m_AmountText.IsNotNULL())
			m_AmountText.Text = AmountString(Amount);
	}

	private static string AmountString(long _Amount)
	{
		return ((double)_Amount).ToDisplayCurrencyString();
	}
}
