/*
 * A payout dialog built on the slots window base. Create hands the base a view builder, which adds
 * the payout effect and a resume button. It also hands over a show callback that plays the effect
 * before calling _OnShow. The shorter Instantiate overload only supplies the default title and
 * subtitle styles. The button closes the window, shrinking the effect when the window is active.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class UISlotsPayoutWindow : UISlotsWindow
{
	//-----------------------------------------------------

	private UISlotsFX m_FX;

	//-----------------------------------------------------

	public static UISlotsWindow Instantiate(UINode _Group, Rect _Rect, Texture2D _BlurTexture, string _Title, string _Subtitle, long _Payout, Action _OnShow, Action _OnClose)
	{
		return Instantiate(_Group, _Rect, _BlurTexture, _Title, _Subtitle, _Payout, UIRender.GetStyle("slots_window_title"), UIRender.GetStyle("slots_window_subtitle"), _OnShow, _OnClose);
	}

	public static UISlotsWindow Instantiate(UINode _Group, Rect _Rect, Texture2D _BlurTexture, string _Title, string _Subtitle, long _Payout, UIStyle _TitleStyle, UIStyle _SubtitleStyle, Action _OnShow, Action _OnClose)
	{
		UISlotsPayoutWindow instance = UITools.CreateObject<UISlotsPayoutWindow>(_Group, "reward_window");
		instance.Create(_Rect, _BlurTexture, _Title, _Subtitle, _Payout, _TitleStyle, _SubtitleStyle, _OnShow, _OnClose);

		return instance;
	}

	private void Create(Rect _Rect, Texture2D _BlurTexture, string _Title, string _Subtitle, long _Payout, UIStyle _TitleStyle, UIStyle _SubtitleStyle, Action _OnShow, Action _OnClose)
	{
		Create(
			_Rect, _BlurTexture,
			(_Group, _GroupRect) =>
			{
				CreateView(_Group, _GroupRect, _Title, _Subtitle, _Payout, _TitleStyle, _SubtitleStyle);
			},

			() =>
			{
				if (m_FX.IsNotNULL())
				{
					m_FX.Play();
				}

				if (_OnShow != null)
				{
					_OnShow();
				}
			},

			_OnClose
		);
	}

	private void CreateView(UINode _Group, Rect _Rect, string _Title, string _Subtitle, long _Payout, UIStyle _TitleStyle, UIStyle _SubtitleStyle)
	{
		const float BUTTON_WIDTH = 300f;
		const float BUTTON_HEIGHT = 75f;

		// FX.
		m_FX = UISlotsPayoutFX.Create(_Group, "fx", _Rect, _Title, _Subtitle, _Payout, _TitleStyle, _SubtitleStyle);

		// Close.
		UIButton.Create(_Group, "close", new Rect(_Rect.center.x - BUTTON_WIDTH / 2f, _Rect.yMax - BUTTON_HEIGHT - 17f, BUTTON_WIDTH, BUTTON_HEIGHT), Language.Get("GAME_RESUME_UPPER"), UIRender.GetStyle("slots_dialog_button"), delegate()
		{
			// Guards against the window object having already been destroyed when the click
			// arrives.
			if (this.IsNULL())
			{
				return;
			}

			// Inactive objects can't run coroutines, so in that case the window closes instantly
			// instead.
			if (gameObject.activeInHierarchy)
			{
				// Input is blocked during the 0.3 s close, which stops a second click. The shrink
				// and Close share DURATION, so they finish together.
				IgnoreEvents = true;

				const float DURATION = 0.3f;
				StartCoroutine(ScaleContentRoutine(DURATION));
				Close(DURATION);
			}
			else
			{
				Close(0f);
			}
		}, UIButtonHoverModificator.SoftDarkenColor);
	}

	private IEnumerator ScaleContentRoutine(float _Duration)
	{
		if (m_FX.IsNotNULL() && m_FX.FXNode.IsNotNULL())
		{
			// The effect shrinks to zero with a back ease. Nothing animates when the effect or its
			// node is missing.
			yield return Coroutines.ScaleCustom(m_FX.FXNode.transform, Vector3.one, Vector3.zero, _Duration, EaseFunction.EaseInBack);
		}
	}
}
