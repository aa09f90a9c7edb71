/// <summary>
/// Base node for best-hand displays that draws an upper-case title across the top and a value label
/// centred horizontally near the bottom. Create must run before SetValue, which returns early when
/// there is no label. The value width is the style's measured text width clamped to the node width,
/// and its vertical place comes from the stored text height and the style's top padding, so
/// changing the text also resizes the label.
/// </summary>
public abstract class UIPlayerProfileBestHand : UINode {
	protected UIPlayerProfileBestHand() {
	}

	protected void Create(UnityEngine.Rect _Rect, string _Title, float _TextHeight, string _Value, UIStyle _ValueStyle) {
		base.Create(_Rect);
		m_TextHeight = _TextHeight;
		UIText.Create(this, "header", new UnityEngine.Rect(0f, 0f, _Rect.width, _TextHeight), _Title.ToUpperInvariant(), UIRender.GetStyle("profile_best_hand_text_up"), false, default(System.Nullable<int>));
		m_ValueLabel = UILabel.Create(this, "value", CalcValueRect(_Value, _ValueStyle), _Value, _ValueStyle, false, default(System.Nullable<int>));
	}

	protected void SetValue(string _Value) {
		if (!ExtensionUINode.IsNotNULL(m_ValueLabel)) {
			return;
		}
		Print.LogWarning("UIPlayerProfileChipsBestHand: Update value");
		m_ValueLabel.Rect = CalcValueRect(_Value, m_ValueLabel.Style);
		m_ValueLabel.Text = _Value;
	}

	private UnityEngine.Rect CalcValueRect(string _Value, UIStyle _Style) {
		float a = UnityEngine.Mathf.Min(_Style.CalcScreenWidth(_Value), RectInLCS.width);
		return new UnityEngine.Rect((RectInLCS.width - a) / 2f, RectInLCS.height - m_TextHeight - _Style.Padding.top, a, m_TextHeight + _Style.Padding.vertical);
	}

	protected float		m_TextHeight;
	UILabel				m_ValueLabel;
}
