/*
 * Shows a paged, horizontally scrolling grid of default avatar images fetched from a server list
 * and lets the user pick one as their avatar. Create builds the title and help text and starts
 * LoadAvatars. When the list reply parses, the enabled URLs fill m_Avatars, and CreateAvatars
 * builds the draggable scroll view with one 6 × 3 page per 18 entries through CreatePage. Tapping
 * a cell downloads that image's bytes to update the avatar and fires the close callback. If no
 * list was built, an error label is shown instead.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UIDefaultAvatar : UINode
{
	private UIDraggable m_AvatarsView;

	private Action m_ActionClose;

	private List<string> m_Avatars = new List<string>();

	private const float BORDER = 5f;

	private const float MAX_WIDTH = 780f;

	private const float MAX_HEIGHT = 390f;

	private const int NUM_AVATARS_PER_PAGE = 18;

	public static string ID => "UIContentDefaultAvatar";

	public static UIDefaultAvatar Create(UINode _Group, string _ID, Rect _Rect, Action _ActionClose)
	{
		UIDefaultAvatar uIDefaultAvatar = UITools.CreateObject<UIDefaultAvatar>(_Group, _ID);
		uIDefaultAvatar.Create(_Rect, _ActionClose);
		return uIDefaultAvatar;
	}

	private void Create(Rect _Rect, Action _ActionClose)
	{
		Create(_Rect);
		m_ActionClose = _ActionClose;
		LoadAvatars();
		Rect _RectInLCS = new Rect(0f, 15f, _Rect.width, 40f);
		UIText.Create(this, "title", _RectInLCS, Language.Get("PROFILE_DIALOG_DEFAULT_CATEGORY_TITLE"), UIRender.GetStyle("dialog_title"));
		UIUtils.CreateHelp(this, new Rect(_Rect.x + 40f, _Rect.yMax - 51f, _Rect.width - 121f, 39f), Language.Get("PROFILE_DIALOG_DEFAULT_CATEGORY_HELP"));
	}

	private void CreatePage(int _Page)
	{
		// Pages sit side by side at a step of 2 × width − MAX_WIDTH; with an 800-wide node the
		// pages are 820 apart, so page 2 starts at x = 1640.
		Rect pageRect = new Rect((float)_Page * (2f * RectInLCS.width - MAX_WIDTH), 0f, MAX_WIDTH, MAX_HEIGHT);
		UINode group = UINode.Create(m_AvatarsView.Movable, $"page_{_Page}", pageRect);
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				// Row-major index across pages: page 1, row 2, column 3 gives 3 + 12 + 18 = 33,
				// and the bounds check leaves the last page's spare cells empty.
				int avatarIndex = j + i * 6 + _Page * NUM_AVATARS_PER_PAGE;
				if (avatarIndex >= 0 && avatarIndex < m_Avatars.Count)
				{
					// 120-pixel cells on a 130 pitch: six columns end at 5 + 650 + 120 = 775 and
					// three rows at 385, inside the 780 × 390 page.
					Rect rect = new Rect(BORDER + 130f * (float)j, BORDER + 130f * (float)i, 120f, 120f);
					string url = m_Avatars[avatarIndex];
					UIWebImage.Create(group, $"avatar_{avatarIndex}", rect, AtlasManager.instance.PrefetchGenericImage(url));
					UIButton.Create(group, $"button_{avatarIndex}", rect, string.Empty, UIStyle.none, delegate
					{
						// The click closes the dialog straight away without waiting for this
						// download, and the avatar only changes if the request comes back without
						// an error.
						HttpManager.GET("load texture from web", m_Avatars[avatarIndex], delegate(HttpManager.Request _Asset)
						{
							if (_Asset != null && string.IsNullOrEmpty(_Asset.Error))
							{
								GameManager.instance.UpdateAvatar(_Asset.Bytes);
							}
						});
						if (m_ActionClose != null)
						{
							m_ActionClose();
						}
					});
				}
			}
		}
	}

	private void CreateAvatars()
	{
		// Ceiling division: 37 avatars give 2 + 1 = 3 pages, 36 give 2, and an empty list gives
		// none.
		int pageCount = m_Avatars.Count / NUM_AVATARS_PER_PAGE + ((m_Avatars.Count % NUM_AVATARS_PER_PAGE == 0) ? 0 : 1);
		Rect dotsRect = new Rect(RectInLCS.width / 2f + 4f, 450f, 8f, 8f);
		Rect viewRect = new Rect((RectInLCS.width - MAX_WIDTH) / 2f, RectInLCS.y + 50f, MAX_WIDTH, MAX_HEIGHT);
		UIPageDots.Create(this, "avatar_buttons_dots", dotsRect, m_AvatarsView = UIDraggable.Create(this, "avatars_view", viewRect, new Vector2(1f, 0f), UIDraggable.DraggableBehavior.Auto));
		UIScrollView.Create(this, "scroll_view", viewRect, m_AvatarsView, UIScrollView.Oreintation.Horizontal);
		for (int i = 0; i < pageCount; i++)
		{
			CreatePage(i);
		}
		// Sizes the movable content to cover every page so dragging can reach the last one;
		// clipping then hides pages outside the view.
		m_AvatarsView.Movable.ApplyBoundChildRectToSelf();
		m_AvatarsView.EnableAttribute(UIAttributeClipping.ID, true);
	}

	private void LoadAvatars()
	{
		// Null marks that no usable list exists yet; it stays null unless the reply contains a
		// files array, and in that case the error label below is shown.
		m_Avatars = null;
		string url = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/data/default_avatars/list.php?{1}&json=1", AppConfig.AUTOMATION_DOMAIN_NAME, Utility.GetRequestParams());
		HttpManager.GET("load default avatars list", url, delegate(HttpManager.Request _Request)
		{
			if (!this.IsNULL())
			{
				if (string.IsNullOrEmpty(_Request.Error))
				{
					try
					{
						JsonData root = JsonMapper.ToObject(_Request.Text);
						JsonData files = root["files"];
						if (files != null && files.IsArray)
						{
							m_Avatars = new List<string>();
							for (int i = 0; i < files.Count; i++)
							{
								JsonData file = files[i];
								// enable arrives as a string; a non-numeric value makes int.Parse
								// throw, and the catch logs it and skips CreateAvatars.
								bool isEnabled = int.Parse((string)file["enable"]) == 1;
								string url = (string)file["url"];
								if (isEnabled)
								{
									m_Avatars.Add(url);
								}
							}
							CreateAvatars();
						}
					}
					catch (Exception ex)
					{
						Print.LogError(ex.ToString());
					}
				}
				if (m_Avatars == null)
				{
					Rect rect = new Rect((RectInLCS.width - MAX_WIDTH) / 2f, 50f, MAX_WIDTH, MAX_HEIGHT);
					UIText.Create(this, "error", rect, Language.Get("ERROR_CANT_LOAD_DEFAULT_AVATARS"), UIRender.GetStyle("menu_message_label"));
				}
			}
		});
	}
}
