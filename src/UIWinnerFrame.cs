/*
 * A winner highlight frame that fades in, sprays pooled stars around its edge and fades out.
 * StartAnimation borrows STAR_RATE stars from UIWinStarPool and starts the timer; calling it again
 * while running lengthens the show instead. Each frame Animate sets the frame alpha from elapsed
 * time and every half second starts a random number of stars until 1.3 s before the end. At the
 * end ResetAnimation returns the stars and hides the frame. EndAnimationWithFade makes the show
 * end one fade time from now.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIWinnerFrame : UINode {
	public const int STAR_RATE = 35;
	public const float SHOW_WINNER_TIME_DEFAULT = 2f;
	public const float CRT_STARS_PARTICLES_RATE = 0.5f;
	public const float FADE_TIME = 0.3f;

	private float m_ShowTime;
	private float m_ShowWinnerStartTime;
	private float m_PrevStarTime;

	private bool m_Animating;
	private readonly List<UIWinStar> m_Stars = new List<UIWinStar>(STAR_RATE);

	public static UIWinnerFrame Create(UINode _Group, string _ID, Rect _Rect, UIStyle _FrameStyle) {
		var parent = UITools.CreateObject<UIWinnerFrame>(_Group, _ID);
		parent.Create(_Rect, _FrameStyle);
		return parent;
	}

	public void StartAnimation(float _ShowTime = SHOW_WINNER_TIME_DEFAULT) {
		if (this.IsNULL())
			return;

		if (m_Animating) {
			// While running, a non-positive time adds the default two seconds instead.
			var temp = _ShowTime > 0 ? _ShowTime : SHOW_WINNER_TIME_DEFAULT;
			m_ShowTime += temp;

			return;
		}

		ResetAnimation();

		m_ShowTime = _ShowTime > 0 ? _ShowTime : SHOW_WINNER_TIME_DEFAULT;
		m_ShowWinnerStartTime = Time.time;
		// Placed half a second back so the first Animate frame launches stars at once.
		m_PrevStarTime = m_ShowWinnerStartTime - CRT_STARS_PARTICLES_RATE;

		for (var i = 0; i < STAR_RATE; i++) {
			m_Stars.Add(UIWinStarPool.Get(this, "star", RectInLCS, UIRender.GetStyle("game_opponent_start").SpriteSize));
		}
		m_Animating = true;
	}


	public void EndAnimationWithFade()
	{
		var current = Time.time - m_ShowWinnerStartTime;
		m_ShowTime = current + FADE_TIME;
	}

	void Update() {
		if (m_Animating) {
			Animate();
		}
	}

	void Animate() {
		var startTime = m_ShowWinnerStartTime;
		// Fades in over FADE_TIME. With a 2 s show, the fade-out gives 1 at 1.7 s, 0.5 at 1.85 s
		// and 0 at 2 s.
		var alpha = Mathf.Min(1, (Time.time - startTime) / FADE_TIME);
		if (Time.time - startTime > m_ShowTime - 0.6f)
		{
			alpha = Mathf.Max(0, (m_ShowTime - (Time.time - startTime)) / FADE_TIME);
		}

		this.Alpha = alpha;

		if (Time.time - m_ShowWinnerStartTime < m_ShowTime - 1.3f && Time.time - m_PrevStarTime > CRT_STARS_PARTICLES_RATE) {
			m_PrevStarTime = Time.time;

			// The int range excludes STAR_RATE, so count is 0 to 34 and stays inside the
			// STAR_RATE-long list; each star gets a delay of 0 to 0.9 s.
			var count = UnityEngine.Random.Range(0, STAR_RATE);
			for (var i = 0; i < count; i++) {
				var delay = UnityEngine.Random.Range(0, 10)/10.0f;
				if (m_Stars[i].IsNotNULL()) {
					m_Stars[i].StartAnimation(delay);					
				}
			}
		}
		
		if (Time.time - m_ShowWinnerStartTime > m_ShowTime) {
			ResetAnimation();
		}

	}


	/// <summary>
	/// Each star goes back to the pool, the list is emptied and the frame hidden, so a new
	/// StartAnimation starts clean.
	/// </summary>
	private void ResetAnimation() {
		foreach (var star in m_Stars) {
			UIWinStarPool.Recycle(star);
		}
		m_Stars.Clear();
		this.Alpha = 0;

		m_Animating = false;
	}

	protected void Create(Rect _Rect, UIStyle _FrameStyle) {
		base.Create(_Rect);

		// Without this style, the node stays without the frame image and without the reset below.
		if (UIRender.GetStyle("game_opponent_winner_landscape") == null)
			return;

		UIImage.Create(this, "winframe", _FrameStyle.Padding.Add(this.RectInLCS), _FrameStyle, false);

		IgnoreEvents = true;

		// Leaves the frame hidden and idle until StartAnimation.
		ResetAnimation();
	}
}
