/*
 * Shows one support category as a scrolling list: a header followed by one question item for each
 * category question, stacked vertically. Selecting an item toggles it on and scrolls to it, and
 * resizes restack the list. Submitting from an item posts a form to the support endpoint with
 * account and device details, the log file and any image attachments. Success clears the items,
 * and failure shows an error dialog. Enabling the view selects the first item again, and disabling
 * it clears every item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISupportPageView : UINode
{
	/// <summary>
	/// Top inset of the header background and header text inside the header node.
	/// </summary>
	private const float ITEM_OFFSET = 10;
	/// <summary>
	/// Height each question item is created with; items may later change size.
	/// </summary>
	private const float ITEM_HEIGHT = 74;

	private SupportCategory m_Category;

	private UISupportCheckItem m_SelectedItem;
	private UIDraggable m_PageScroll;
	private UINode m_Header;

	private readonly List<UISupportCheckItem> m_PageViews = new List<UISupportCheckItem>();

	public static UISupportPageView Create(UINode _Parent, string _ID, Rect _Rect, SupportCategory _Category)
	{
		UISupportPageView _window = UITools.CreateObject<UISupportPageView>(_Parent, _ID);

		_window.Create(_Rect, _Category);

		return _window;
	}

	/// <summary>
	/// Resets the scroll and reselects the first question item. The header is also a child of the
	/// movable node, but the cast fails for it, so it is skipped.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();

		if (m_PageScroll.IsNotNULL())
		{
			m_PageScroll.ResetMoves();

			foreach (UINode node in m_PageScroll.Movable.GetChilds())
			{
				UISupportCheckItem item = node as UISupportCheckItem;

				if (item != null)
				{
					OnQuestionSelected(item);
					break;
				}
			}
		}
	}

	protected override void DoDisable()
	{
		CleanAll();

		base.DoDisable();
	}

	/// <summary>
	/// For each item, the three flags passed are whether it is first, whether it is not first, and
	/// whether it is last. Every item's resize restacks the whole list.
	/// </summary>
	private void Create(Rect _Rect, SupportCategory _Category)
	{
		Create(_Rect);
		m_Category = _Category;

		m_PageScroll               = UIDraggable.Create(this, "draggable", RectInLCS, new Vector2(0, 1), UIDraggable.DraggableBehavior.None);
		m_PageScroll.CanMoveWithRect = false;

		CreateHeader();

		for (int _Index = 0; _Index < m_Category.Questions.Count; _Index++)
		{
			UISupportCheckItem _item = UISupportCheckItem.Create(m_PageScroll.Movable, "item", new Rect(0, 0, RectInLCS.width, ITEM_HEIGHT), m_Category.Questions[_Index],
			                                                     _Index == 0, _Index > 0, _Index == m_Category.Questions.Count - 1, OnQuestionSelected, SendData, KeyboardRectChanged);
			_item.OnChangeSize += UpdatePageViewRects;

			m_PageViews.Add(_item);
		}

		if (m_PageViews.Count > 0 && m_PageViews[0].IsNotNULL())
		{
			OnQuestionSelected(m_PageViews[0]);
		}

		UpdatePageViewRects();
	}

	private void CreateHeader()
	{
		m_Header = UINode.Create(m_PageScroll.Movable, "header", new Rect(0, 0, m_PageScroll.RectInLCS.width, 58), false);

		UIImage.Create(m_Header, "bg_image", new Rect(0, ITEM_OFFSET, m_Header.RectInLCS.width, m_Header.RectInLCS.height - ITEM_OFFSET), UIStyleStateType.Normal, false, UIRender.GetStyle("support_header"), true, false);
		UIImage.Create(m_Header, "separator", new Rect(0, m_Header.RectInLCS.height - 2, m_Header.RectInLCS.width, 2), UIStyleStateType.Normal, false, UIRender.GetStyle("support_header_bottom_line"), true, false);
		UIText.Create(m_Header, "text", new Rect(0, ITEM_OFFSET, m_Header.RectInLCS.width, m_Header.RectInLCS.height - ITEM_OFFSET),
		              Language.Get("POKER_SUPPORT_CHOOSE").ToUpperInvariant(), UIStyleStateType.Normal, UIRender.GetStyle("support_header"), false);
	}

	/// <summary>
	/// Stacks the items under the header, each at the previous bottom. For example, a header at y 0
	/// with height 58 and two items of height 74 gives offsets 58 and 132. The movable node is then
	/// fitted to its children so the scroll bounds match the content.
	/// </summary>
	private void UpdatePageViewRects()
	{
		float _Offset = m_Header.Rect.yMax;

		foreach (UISupportCheckItem view in m_PageViews)
		{
			if (view.IsNotNULL())
			{
				view.Offset = new Vector2(0, _Offset);
				_Offset += view.RectInLCS.height;
			}
		}

		if (m_PageScroll.IsNotNULL())
		{
			m_PageScroll.Movable.ApplyBoundChildRectToSelf();
		}
	}

	/// <summary>
	/// Stops any coroutine already running on this node, so an earlier submission still waiting
	/// does not post as well.
	/// </summary>
	private void SendData(string _Question, string _Comment, Dictionary<string, string> _Attaches)
	{
		StopAllCoroutines();
		StartCoroutine(SendDataCor(_Question, _Comment, _Attaches));
	}

	private IEnumerator SendDataCor(string _ArticleId, string _Comment, Dictionary<string, string> _Attaches)
	{
		UIProcessing.Instantiate();

		// Polls once per frame until the game client reports a connection; the progress indicator
		// stays up meanwhile.
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while (GameClient.instance.IsConnected == false);

		string path = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/form", AppConfig.SUPPORT_DOMAIN_NAME);

		// Stays empty if the reachability value matches none of the cases.
		string internetReachability = string.Empty;
		switch (Application.internetReachability)
		{
			case NetworkReachability.NotReachable:
			{
				internetReachability = "NotReachable";
			}
				break;

			case NetworkReachability.ReachableViaLocalAreaNetwork:
			{
				internetReachability = "ReachableViaLocalAreaNetwork";
			}
				break;

			case NetworkReachability.ReachableViaCarrierDataNetwork:
			{
				internetReachability = "ReachableViaCarrierDataNetwork";
			}
				break;
		}

		WWWForm form = new WWWForm();
		form.AddField("token", Account.instance.AuthToken);
		form.AddField("account_id", Account.instance.ID.ToString());
		form.AddField("app_version", Application.version);
		form.AddField("os_version", WWW.EscapeURL(HWUtils.getOSVersion()));
		form.AddField("device_model", SystemInfo.deviceModel);
		form.AddField("language", Language.Current);
		form.AddField("bundle_id", HWUtils.getBundleIdentifier());
		form.AddField("article_id", _ArticleId); //article_id - is quertion text = title
		form.AddField("connection", internetReachability);
		form.AddField("tags", String.Join(",", UISupport.GetRequestLabels().ToArray()));

		Print.Log("[UISupport] Add log file to support ticket.");
		string logFile = LogManager.LogFileName + ".log";
		byte[] file = HWUtils.SaveLogToFile(System.IO.Path.Combine(LogManager.LogDirectory, logFile));
		if(file != null)
		{
			form.AddBinaryData("log_file", file, logFile, "text/plain");
			Print.Log("[UISupport] Log file added.");
		}

		if (_Attaches.Count > 0)
		{
			foreach (KeyValuePair<string, string> _Attach in _Attaches)
			{
				// The second argument is 1 MiB shared evenly across the attachments, for example
				// 524288 each for two images.
				byte[] file_bytes = Utility.LoadImageFromFile(_Attach.Value, 1024*1024 / _Attaches.Count);
				if(file_bytes != null)
				{
					form.AddBinaryData(_Attach.Key, file_bytes, _Attach.Key, "image/jpeg");
				}
				else
				{
					// One unreadable image abandons the whole submission: nothing is posted, and
					// the progress indicator is replaced by an error dialog.
					UIProcessing.DestroyInstance();
					OnCantAddScreenshot();
					yield break;
				}
			}
		}

		form.AddField("comment", _Comment); //comment - is body
		
		// Success needs the magic check to pass, HTTP 200, and a body of "OK" in any letter case.
		// The progress indicator is removed on both outcomes. The last argument is true only when
		// images are attached.
		HttpManager.POST("support request", path, form, _Www =>
		{
			if (_Www.CheckMagic && _Www.StatusCode == System.Net.HttpStatusCode.OK && IsBodyOK(_Www.Text))
			{
				CleanAll();
			}
			else
			{
				OnCantSendDataToServer();
			}
			UIProcessing.DestroyInstance();
		}, (_Attaches.Count > 0));
	}

	private void OnCantAddScreenshot()
	{
		UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"));
		StatisticManager.LogErrorMessage("CANNOT_LOAD_FILE");
	}

	private void OnCantSendDataToServer()
	{
		UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Format("SUPPORT_FAILED_TO_SEND_MESSAGE", AppConfig.SUPPORT_EMAIL));
		StatisticManager.LogErrorMessage("CANNOT_SEND_SUPPORT_MESSAGE");
	}

	/// <summary>
	/// Records the item's offset before toggling; if toggling moves the item, for example through a
	/// resize that restacks the list, the scroll is shifted by the difference so the item stays
	/// put. It scrolls to the item only when the selection changed. The size handler is detached
	/// from every item and attached to the selected one only, and only when the scroll exists.
	/// </summary>
	private void OnQuestionSelected(UISupportCheckItem _Item)
	{
		bool _IsEqual = m_SelectedItem.IsEqual(_Item);
		m_SelectedItem = _Item;
		Vector2 _Offset = _Item.Offset;

		foreach (UISupportCheckItem view in m_PageViews)
		{
			if (view.IsNotNULL())
			{
				view.Toggled = _Item.IsEqual(view);

				view.OnChangeSize -= Item_OnSizeChanged;
			}
		}

		if (m_PageScroll.IsNotNULL())
		{
			m_PageScroll.MoveBy(_Offset - _Item.Offset, true);
			m_PageScroll.RestrictWithinBounds(true);

			if (_IsEqual == false)
			{
				m_PageScroll.MoveTo(_Item, false);
			}

			_Item.OnChangeSize += Item_OnSizeChanged;
		}
	}

	/// <summary>
	/// Keeps the selected item's text field in view when that item changes size.
	/// </summary>
	private void Item_OnSizeChanged()
	{
		m_PageScroll.MoveTo(m_SelectedItem.TextField, true);
	}

	/// <summary>
	/// Called both on disable and after a successful send.
	/// </summary>
	private void CleanAll()
	{
		foreach (UISupportCheckItem view in m_PageViews)
		{
			if (view.IsNotNULL())
			{
				view.Clear();
			}
		}
	}

	private bool IsBodyOK(string _Text)
	{
		return _Text.Equals("OK", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Shrinks the scroll area to the space above the keyboard, never taller than this node. For
	/// example, with the node at world y 100, height 600, and the keyboard top at 500, the height
	/// becomes min(400, 600) = 400.
	/// </summary>
	private void KeyboardRectChanged(Rect _Rect)
	{
		Rect _Draggable = RectInLCS;
		_Draggable.height = Mathf.Min(_Rect.y - RectInWCS.y, RectInLCS.height);
		m_PageScroll.Rect = _Draggable;

		m_PageScroll.MoveTo(m_SelectedItem.TextField, true);
	}
}
