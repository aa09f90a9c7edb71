/*
 * Abstract fading balloon label for the blackjack table, where subclasses supply the text, three
 * styles, an arrow offset and per-frame positioning. Create builds a balloon node holding left and
 * right background halves plus the text, positions it once and starts a fade-in. Update keeps
 * repositioning the label, and Disappear fades it out and removes the node. Both fades time
 * themselves from the table's SceneTime, so m_BJ must be set before either one runs.
 */
using System.Collections;
using UnityEngine;


	public abstract class GUILabelBase : UINode
	{
		private const float FADE_IN_TIME = 0.5f;

		private const float FADE_OUT_TIME = 0.5f;

		protected Blackjack m_BJ;
		protected UINode m_BaloonNode;

		private float m_StartTime = 0.0f;

		/// <summary>
		/// Guards Disappear so that repeated calls do not restart the fade-out.
		/// </summary>
		private bool m_Done = false;

		public void Disappear()
		{
			if (m_Done)
				return;
			m_Done = true;
			m_StartTime = m_BJ.SceneTime;
			// Stops a fade-in that is still running so it cannot fight the fade-out over alpha.
			StopAllCoroutines();
			StartCoroutine(FadeOut());
		}

		private void Update()
		{
			UpdatePosition();
		}

		protected virtual void Create(Blackjack _BJ)
		{
			base.Create(new Rect(0.0f, 0.0f, 0.0f, 0.0f));

			m_BJ = _BJ;

			string display_text = Text;
			Vector2 size = Style.CalcScreenSize(display_text);
			// Centers the rect horizontally on the node origin, with one edge at y 0. For a text
			// size of 100×30, x spans -50..50 and y spans -30..0.
			RectInLCS = new Rect(-size.x * 0.5f, -size.y, size.x, size.y);

			m_BaloonNode = Create(this, "baloon", new Rect(0, 0, RectInLCS.width, RectInLCS.height), false);

			// The halves split at the center, shifted left by ArrowOffset. With width 100 and
			// offset 7, the left half is 43 wide, and the right half starts at x -7 and is 57
			// wide.
			UIImage.Create(m_BaloonNode, "left",
				new Rect(RectInLCS.xMin, RectInLCS.yMin, RectInLCS.width * 0.5f - ArrowOffset, RectInLCS.height),
				StyleLeft, false);

			UIImage.Create(m_BaloonNode, "right",
				new Rect(RectInLCS.center.x - ArrowOffset, RectInLCS.yMin, RectInLCS.width * 0.5f + ArrowOffset, RectInLCS.height),
				StyleRight, false);

			UIText.Create(m_BaloonNode, "text",
				RectInLCS,
				display_text, Style, false);

			UpdatePosition();

			m_StartTime = m_BJ.SceneTime;
			StartCoroutine(FadeIn());
		}
		
		protected abstract float ArrowOffset { get; }
		protected abstract string Text { get; }
		protected abstract UIStyle Style { get; }
		protected abstract UIStyle StyleLeft { get; }
		protected abstract UIStyle StyleRight { get; }

		protected abstract void UpdatePosition();

		private IEnumerator FadeIn()
		{
			float phase = 0.0f;
			// Exits once the computed phase exceeds 1, after alpha has already reached 1. It also
			// stops as soon as the node is destroyed.
			while (this.IsNotNULL() && phase <= 1.0f)
			{
				phase = (m_BJ.SceneTime - m_StartTime) / FADE_IN_TIME;
				SetAlpha(Mathf.Clamp01(phase));
				
				yield return null;
			}
			yield return null;
		}

		private IEnumerator FadeOut()
		{
			float phase = 0.0f;
			while (this.IsNotNULL() && phase <= 1.0f)
			{
				phase = (m_BJ.SceneTime - m_StartTime) / FADE_OUT_TIME;
				SetAlpha(1.0f - Mathf.Clamp01(phase));

				yield return null;
			}

			// The node may be destroyed during the fade, so Remove runs only if it still exists.
			if (this.IsNotNULL())
			{
				Remove();
			}

			yield return null;
		}
	}
