/*
 * Maps each dialog button type to its UI style through a fixed style name. Each plain type has a
 * "_radial" counterpart, so the ten listed values form five pairs. The style lookup happens on
 * every call; nothing is cached.
 */
using UnityEngine;

public static class ExtensionButtonType
{
	public static UIStyle ToStyle(this UIContentButton.ButtonType _ButtonType)
	{
		switch (_ButtonType)
		{
			case UIContentButton.ButtonType.Attention:
				return UIRender.GetStyle("dialog_button_attention");
			case UIContentButton.ButtonType.AttentionRadial:
				return UIRender.GetStyle("dialog_button_attention_radial");
			case UIContentButton.ButtonType.Disabled:
				return UIRender.GetStyle("dialog_button_disabled");
			case UIContentButton.ButtonType.DisabledRadial:
				return UIRender.GetStyle("dialog_button_disabled_radial");
			case UIContentButton.ButtonType.Golden:
				return UIRender.GetStyle("dialog_button_golden");
			case UIContentButton.ButtonType.GoldenRadial:
				return UIRender.GetStyle("dialog_button_golden_radial");
			case UIContentButton.ButtonType.Neutral:
				return UIRender.GetStyle("dialog_button_neutral");
			case UIContentButton.ButtonType.NeutralRadial:
				return UIRender.GetStyle("dialog_button_neutral_radial");
			case UIContentButton.ButtonType.Positive:
				return UIRender.GetStyle("dialog_button_positive");
			case UIContentButton.ButtonType.PositiveRadial:
				return UIRender.GetStyle("dialog_button_positive_radial");
		}

		// Any button type not listed falls through to null, so callers must handle a missing
		// style.
		return null;
	}
}
