/*
 * Runs a single speech-to-chat bubble anchored at a pivot point. Creating it starts a recognizer;
 * while it runs, the bubble shows a recording countdown or a processing note, then the recognized
 * text, which it posts as a chat message to the table. Instantiate removes any previous instance
 * first, and DoDestroy cancels a live recognizer and clears the static slot. Update runs each
 * frame: it auto-posts once the sending delay passes, resizes the bubble when the status text
 * changes, and swaps a record button for a send button with a progress overlay. Every layout rect
 * derives from the pivot, the fixed width and the measured text height.
 */
using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

public class UISpeechRec : UINode
{
	/// <summary>
	/// Added to Time.time to give m_MsgTime; Active needs at least one second left, so the bubble
	/// stays active until one second before that moment.
	/// </summary>
	private static float LIFE_TIME = 1000f;

	/// <summary>
	/// Seconds between a recognition result and the automatic post; also the divisor for the send
	/// progress fill.
	/// </summary>
	private static float SENDING_TIME = 5f;

	private static float WIDTH = 362f;

	private static float HEIGHT_MIN = 74f;

	/// <summary>
	/// Room kept at the right of the bubble for the record or send button; subtracted from the
	/// response width.
	/// </summary>
	private static float SPEECH_BUTTON_WIDTH = 50f;

	public static UISpeechRec instance;

	private Table m_Table;

	private float m_MsgTime;

	private float m_SendingTime;

	private Rect m_InnerRect;

	private string m_Response = string.Empty;

	private Recognizer m_Recognizer;

	private UIStyle m_CancelStyle;

	private UIStyle m_ResponseStyle;

	private UINode m_ResponseNode;

	private UIText m_ResponseText;

	private UIImage m_SendImage;

	private UIButton m_SendButton;

	private UIImage m_RecordImage;

	private UIButton m_RecordButton;

	private UIMessageProgress m_ProgressImage;

	private UIImage m_ResponseBg;

	private UIImage m_MessageBg;

	private Vector2 m_Pivot;

	private UIButton m_CancelButton;

	/// <summary>
	/// Returns null without creating anything when the parent is null; otherwise any earlier bubble
	/// is removed, so at most one is tracked in instance.
	/// </summary>
	public static UISpeechRec Instantiate(UINode _Group, Vector2 _Point, Table _Table)
	{
		if (_Group.IsNULL<UINode>())
		{
			Print.LogError("Can't create UISpeechRec with null parent!");
			return null;
		}
		if (UISpeechRec.instance.IsNotNULL<UISpeechRec>())
		{
			UISpeechRec.instance.Remove(-1f);
		}
		UISpeechRec.instance = UITools.CreateObject<UISpeechRec>(_Group, "SpeechRec");
		UISpeechRec.instance.Create(_Point, _Table);
		return UISpeechRec.instance;
	}

	private UISize StartSize
	{
		get
		{
			return new UISize(UISpeechRec.WIDTH, UISpeechRec.HEIGHT_MIN);
		}
	}

	private Rect FinalRect
	{
		get
		{
			// The pivot is the bubble's bottom-right corner, so it grows left and upward: pivot
			// (500,300) with height 74 gives rect (138,226,362,74).
			return new Rect(this.m_Pivot.x - this.StartSize.width, this.m_Pivot.y - this.FinalHeight, this.StartSize.width, this.FinalHeight);
		}
	}

	private float FinalHeight
	{
		get
		{
			// ResponseSize.y is at least 46, so the vertical padding decides whether the height
			// goes past the 74 minimum.
			return Mathf.Max(UISpeechRec.HEIGHT_MIN, this.ResponseSize.y + this.OuterStyle.Padding.vertical);
		}
	}

	private Rect ResponseRect
	{
		get
		{
			return new Rect(this.OuterStyle.Padding.left, this.OuterStyle.Padding.top, this.ResponseSize.x, this.ResponseSize.y);
		}
	}

	private float TimesToLeft
	{
		get
		{
			return Mathf.Clamp01(this.m_MsgTime - Time.time);
		}
	}

	private bool Active
	{
		get
		{
			return this.TimesToLeft >= 1f;
		}
	}

	private bool Response
	{
		get
		{
			return this.m_Recognizer != null || !string.IsNullOrEmpty(this.m_Response);
		}
	}

	private UIStyle OuterStyle
	{
		get
		{
			return UIRender.GetStyle("message_bubble_bottom");
		}
	}

	private Rect CancelRect
	{
		get
		{
			// Places the cancel button at the left of the response area, aligned to its bottom
			// edge.
			return new Rect(this.ResponseRect.x, this.ResponseRect.yMax - this.m_CancelStyle.SpriteSize.height, this.m_CancelStyle.SpriteSize.width, this.m_CancelStyle.SpriteSize.height);
		}
	}

	private string RecState
	{
		get
		{
			// Defaults to the recognized text; the localized processing note, or a label with a
			// countdown of whole seconds to RecTime, replaces it while the recognizer is busy
			// (RecTime 7.4 s ahead shows "00:07").
			string state = this.m_Response;
			if (this.m_Recognizer != null)
			{
				if (this.m_Recognizer.Status == Recognizer.State.Procissing)
				{
					state = Language.Get("MESSAGES_RECOGNIZE_PROCESSING", false, null);
				}
				else if (this.m_Recognizer.Status == Recognizer.State.Recording)
				{
					state = string.Format("{0}\n00:{1}", Language.Get("MESSAGES_TALKING_PROCESSING", false, null), Mathf.Max(0f, this.m_Recognizer.RecTime - Time.time).ToString("00"));
				}
			}
			return state;
		}
	}

	private Rect LabelRect
	{
		get
		{
			// Starts the label just right of the cancel button and keeps a 10-unit margin on its
			// right, matching the width used to measure the text.
			return new Rect(this.ResponseRect.x + this.CancelRect.width, this.ResponseRect.y, this.ResponseRect.width - this.CancelRect.width - 10f, this.ResponseRect.height);
		}
	}

	private Vector2 ResponseSize
	{
		get
		{
			// Width is 362 minus horizontal padding minus 50. The text is measured at that width
			// less the cancel sprite and 10 units, so it wraps the same way the label does. The
			// height is floored at 46.
			float width = this.StartSize.width - this.OuterStyle.Padding.horizontal - UISpeechRec.SPEECH_BUTTON_WIDTH;
			Vector2 result = this.m_ResponseStyle.CalcSize(this.RecState, width - this.m_CancelStyle.SpriteSize.width - 10f, true);
			result.x = width;
			result.y = Mathf.Max(46f, result.y);
			return result;
		}
	}

	public void Create(Vector2 _Pivot, Table _Table)
	{
		// Starts at the minimum height; UpdateRects at the end resizes to FinalRect once the
		// response children exist.
		base.Create(new Rect(_Pivot.x - this.StartSize.width, _Pivot.y - this.StartSize.height, this.StartSize.width, this.StartSize.height));
		this.m_Pivot = _Pivot;
		this.m_CancelStyle = UIRender.GetStyle("message_bubble_cancel");
		this.m_ResponseStyle = new UIStyle(UIRender.GetStyle("message_bubble_response_text_recognizer"));
		this.m_MsgTime = Time.time + UISpeechRec.LIFE_TIME;
		UISpeechRec.instance.m_Table = _Table;
		UISpeechRec.instance.m_MsgTime = Time.time + UISpeechRec.LIFE_TIME;
		this.StartStopRecognize();
		// If this call yields no recognizer, the bubble removes itself before any child node is
		// built.
		if (this.StartStopRecognize() == null)
		{
			Print.LogError("Recognizer is null, apparently!");
			this.Remove(-1f);
			return;
		}
		this.m_MessageBg = UIImage.Create(this, "outer", base.RectInLCS, this.OuterStyle, false);
		// Both fill the whole local rect; UpdateRects must follow CreateResponse because it sets
		// rects on the response image, text and cancel button.
		this.m_ResponseNode = UINode.Create(this, "response", base.RectInLCS, false);
		this.CreateResponse(this.m_ResponseNode, this.ResponseRect);
		this.UpdateRects();
	}

	protected override void DoDestroy()
	{
		// Cancels any recognizer still running and frees the static slot, so Instantiate starts
		// fresh next time.
		base.DoDestroy();
		if (this.m_Recognizer != null)
		{
			this.m_Recognizer.Cancel();
		}
		UISpeechRec.instance = null;
	}

	/// <summary>
	/// Recomputes every child rect from the current text measurement; m_InnerRect caches the
	/// response rect so the send and mic images are placed at its right edge.
	/// </summary>
	private void UpdateRects()
	{
		base.Rect = this.FinalRect;
		this.m_MessageBg.Rect = base.RectInLCS;
		this.m_ResponseNode.Rect = base.RectInLCS;
		this.m_ResponseBg.Rect = this.ResponseRect;
		this.m_ResponseText.Rect = this.LabelRect;
		this.m_CancelButton.Rect = this.CancelRect;
		this.m_InnerRect = this.ResponseRect;
	}

	private void Update()
	{
		// Auto-posts once text exists, the bubble is active and SENDING_TIME has passed since the
		// result. PostMessage removes this node, hence the null check that follows.
		if (!string.IsNullOrEmpty(this.m_Response) && this.Active && Time.time > this.m_SendingTime)
		{
			this.PostMessage();
		}
		if (this.IsNULL())
		{
			return;
		}
		// Resizes only when the shown text differs, before assigning the new text.
		if (this.m_ResponseText.IsNotNULL<UIText>() && this.m_ResponseText.Text != this.RecState)
		{
			this.UpdateRects();
			this.m_ResponseText.Text = this.RecState;
		}
		bool showProgress = false;
		Rect progressRect;
		float minimal = 0f;
		Color colored = Color.white;
		// With text present, record controls give way to the send image and button, and an orange
		// progress fills as the send moment nears: 2 s left of 5 gives 1 - 2/5 = 0.6.
		if (!string.IsNullOrEmpty(this.m_Response))
		{
			if (this.m_SendImage.IsNULL<UIImage>())
			{
				UIStyle style = UIRender.GetStyle("message_bubble_send");
				this.m_SendImage = this.CreateImage(this, "button_send_image", style, UIStyleStateType.Normal, this.m_InnerRect.xMax, this.m_InnerRect.yMax - style.SpriteSize.height);
			}
			// Image creation returns null only for a null parent; the frame stops there.
			if (this.m_SendImage.IsNULL<UIImage>())
			{
				return;
			}
			progressRect = this.m_SendImage.Rect;
			if (this.m_SendButton.IsNULL<UIButton>())
			{
				// The button takes Active at creation time; clicking posts at once instead of
				// waiting for the countdown.
				this.m_SendButton = UIButton.Create(this, "button_send", progressRect, string.Empty, this.Active, UIStyle.none, new Action(this.PostMessage), null, null, null);
			}
			if (this.m_RecordButton.IsNotNULL<UIButton>())
			{
				this.m_RecordButton.Remove(-1f);
			}
			if (this.m_RecordImage.IsNotNULL<UIImage>())
			{
				this.m_RecordImage.Remove(-1f);
			}
			float sendingLeft = Mathf.Max(0f, this.m_SendingTime - Time.time);
			minimal = Mathf.Clamp01(1f - sendingLeft / UISpeechRec.SENDING_TIME);
			colored = Utility.CreateColor(207, 95, 33);
			showProgress = true;
		}
		else
		{
			// Without text, the send controls are removed and the mic button is shown instead.
			if (this.m_SendImage.IsNotNULL<UIImage>())
			{
				this.m_SendImage.Remove(-1f);
			}
			if (this.m_SendButton.IsNotNULL<UIButton>())
			{
				this.m_SendButton.Remove(-1f);
			}
			UIStyle micStyle = UIRender.GetStyle("message_bubble_mic");
			bool recording = this.m_Recognizer != null && this.m_Recognizer.Status == Recognizer.State.Recording;
			if (this.m_RecordImage.IsNULL<UIImage>())
			{
				// The mic state (Over while recording) is picked only when the image is created,
				// so it does not switch later.
				this.m_RecordImage = this.CreateImage(this, "button_record_image", micStyle, (!recording) ? UIStyleStateType.Normal : UIStyleStateType.Over, this.m_InnerRect.xMax, this.m_InnerRect.yMax - micStyle.SpriteSize.height);
			}
			if (this.m_RecordImage.IsNULL<UIImage>())
			{
				return;
			}
			progressRect = this.m_RecordImage.Rect;
			if (this.m_RecordButton.IsNULL<UIButton>())
			{
				// Pressing the mic starts a new recognizer or stops the current recording.
				this.m_RecordButton = UIButton.Create(this, "button_record", this.m_RecordImage.Rect, string.Empty, this.Active, UIStyle.none, delegate()
				{
					this.StartStopRecognize();
				}, null, null, null);
			}
			// Blue progress grows toward 1 as RecTime nears: MaxTime 10 with 4 s left gives 1 -
			// 4/10 = 0.6.
			if (this.m_Recognizer != null && this.m_Recognizer.Status == Recognizer.State.Recording)
			{
				float recordLeft = Mathf.Max(0f, this.m_Recognizer.RecTime - Time.time);
				minimal = Mathf.Clamp01(1f - recordLeft / this.m_Recognizer.MaxTime);
				colored = Utility.CreateColor(21, 120, 251);
				showProgress = true;
			}
		}
		if (showProgress)
		{
			// Created lazily over the current button with IgnoreEvents set, then repositioned and
			// recoloured each frame; removed when no progress applies.
			if (this.m_ProgressImage.IsNULL<UIMessageProgress>())
			{
				this.m_ProgressImage = UIMessageProgress.Create(this, "progress", progressRect, UIStyleStateType.Normal, false, UIRender.GetStyle("message_bubble_progress"));
				this.m_ProgressImage.IgnoreEvents = true;
			}
			this.m_ProgressImage.Rect = progressRect;
			this.m_ProgressImage.Progress = minimal;
			this.m_ProgressImage.Color = colored;
		}
		else if (this.m_ProgressImage.IsNotNULL<UIMessageProgress>())
		{
			this.m_ProgressImage.Remove(-1f);
		}
	}

	private float CreateResponse(UINode _Parent, Rect _Rect)
	{
		UIStyle style = UIRender.GetStyle("message_bubble_response");
		this.m_ResponseBg = UIImage.Create(_Parent, "response_image", _Rect, style, false);
		// Cancel either aborts the running recognizer or clears the recognized text, either of
		// which sends Update back to showing the mic button.
		this.m_CancelButton = UIButton.Create(_Parent, "button_cancel", this.CancelRect, string.Empty, this.Active, this.m_CancelStyle, delegate()
		{
			if (this.m_Recognizer != null)
			{
				this.m_Recognizer.Cancel();
				this.m_Recognizer = null;
			}
			else
			{
				this.m_Response = string.Empty;
			}
		}, null, null, null);
		this.m_ResponseText = UIText.Create(_Parent, "response_text", this.LabelRect, this.RecState, this.m_ResponseStyle, false, null);
		// Returns the label height plus the response style's vertical padding; Create ignores the
		// value.
		return this.LabelRect.height + style.Padding.vertical;
	}

	/// <summary>
	/// The offsets are the image's top-left corner in the parent's space, and its size is the
	/// style's sprite size for the given state.
	/// </summary>
	private UIImage CreateImage(UINode _Parent, string _ID, UIStyle _Style, UIStyleStateType _StyleState, float _XOffset, float _YOffset)
	{
		if (_Parent.IsNULL<UINode>())
		{
			return null;
		}
		UISize spriteSize = _Style.GetSpriteSize(_StyleState, UISuffix.None);
		Rect rect = new Rect(_XOffset, _YOffset, spriteSize.width, spriteSize.height);
		return UIImage.Create(_Parent, _ID, rect, _StyleState, _Style, false);
	}

	private void PostMessage()
	{
		if (!string.IsNullOrEmpty(this.m_Response))
		{
			// Sends the trimmed text to the current table's chat, logging any error message; the
			// bubble is removed whether or not anything was sent.
			GameClient.instance.Send(new ChatAdd(this.m_Table.Session.Table.ID, this.m_Response, null, new Action<string>(Print.LogError)));
		}
		this.Remove(-1f);
	}

	/// <summary>
	/// Toggles recognition. With no recognizer, it logs a statistic and begins a session whose
	/// callback stores non-empty trimmed text and starts the send countdown. When recording, it
	/// stops the recording. In any other state it does nothing. The callback clears m_Recognizer
	/// even for empty results, so the mic returns. Reads m_Table through instance, so that must
	/// already be set.
	/// </summary>
	private Recognizer StartStopRecognize()
	{
		if (this.m_Recognizer == null)
		{
			StatisticManager.LogUIButtonClick("vr_start", UISpeechRec.instance.m_Table.GameID, null);
			this.m_Recognizer = SpeechManager.instance.Begin(delegate(string _Result)
			{
				if (!string.IsNullOrEmpty(_Result))
				{
					this.m_Response = _Result.Trim();
					this.m_SendingTime = Time.time + UISpeechRec.SENDING_TIME;
				}
				this.m_Recognizer = null;
			}, null);
		}
		else if (this.m_Recognizer.Status == Recognizer.State.Recording)
		{
			this.m_Recognizer.Stop();
		}
		return this.m_Recognizer;
	}
}
