/*
 * Builds the modal paytable, which holds a title and subtitle, a paged view with dots, a close
 * button and two arrows. The pages show symbols, info, win lines and the jackpot. Instantiate
 * picks the window class from the slots type and passes a view-building callback to the base
 * window's Create. CreatePages adds pages through CreatePage or CreateLinesPage, and each one
 * records a PageInfo. UpdatePage, run on every page change, uses it to show that page's title,
 * restyle the arrows and pass the index to the caller's callback. Lines pages pack win lines into
 * cells, up to 25 per page, and merge compatible lines into shared cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*==========================================================================================
CLASS :     UISlotsPaytableWindow
==========================================================================================*/
/// <summary>
/// Modal window containing paytable.
/// </summary>
public class UISlotsPaytableWindow : UISlotsWindow
{
	/*----------------------------------------------------------------------------------------*/
	/* CLASS METHODS                                                                          */
	/*----------------------------------------------------------------------------------------*/
	public static UISlotsPaytableWindow		Instantiate(			UINode _Group, Rect _Rect, Texture2D _BlurTexture, SlotsTypeInfo _TypeInfo, SlotsSoundStore _SoundStore, Action<int> _OnPageChaged)
	{
		UISlotsPaytableWindow	window;
		// Types not listed get no paytable: the method returns null and creates nothing.
		switch (_TypeInfo.SlotsType)
		{
			 case SlotsType.GENIES:
			 case SlotsType.CLEOPATRA:
			 case SlotsType.BUFFALO:
			 case SlotsType.DIAMOND_RUSH:
			 case SlotsType.GRAND_FINAL:
				window = UITools.CreateObject<UISlotsPaytableWindow>(_Group, "paytable_window");
				break;

			case SlotsType.MAYAN_JUNGLE:
				window = UITools.CreateObject<UISlotsPaytableWindowMayanJungle>(_Group, "paytable_window");
				break;

			case SlotsType.UNICORN_KINGDOM:
				window = UITools.CreateObject<UISlotsPaytableWindowUnicornKingdom>(_Group, "paytable_window");
				break;

			default:
				return null;
		}
		
		// Whichever class was picked, it is set up through this same private Create.
		window.Create(_Rect, _BlurTexture, _TypeInfo, _SoundStore, _OnPageChaged);
		
		return window;
	}

	/*----------------------------------------------------------------------------------------*/
	/* GETTERS & SETTERS                                                                      */
	/*----------------------------------------------------------------------------------------*/
	public int										CurrentPageIndex
	{
		// Reads 0 until the page view exists.
		get { return m_PageView.IsNotNULL() ? m_PageView.CurrentPageIndex : 0; }
	}
	
	private UIStyle									LeftArrowActiveStyle
	{
		get { return UIRender.GetStyle("slots_paytable_arrow_button_left"); }
	}
	private UIStyle									LeftArrowInactiveStyle
	{
		get { return UIRender.GetStyle("slots_paytable_arrow_button_left_off"); }
	}
	private UIStyle									RightArrowActiveStyle
	{
		get { return UIRender.GetStyle("slots_paytable_arrow_button_right"); }
	}
	private UIStyle									RightArrowInactiveStyle
	{
		get { return UIRender.GetStyle("slots_paytable_arrow_button_right_off"); }
	}

	/*----------------------------------------------------------------------------------------*/
	/* PUBLIC METHODS                                                                         */
	/*----------------------------------------------------------------------------------------*/
	public void										SetJackpotPageEnabled(	bool _Enabled)
	{
		// Has an effect only after CreateJackpotPage's content callback has set m_JackpotPage.
		if (m_JackpotPage.IsNotNULL() && m_PageView.IsNotNULL())
		{
			m_PageView.SetPageVisible(m_JackpotPage, _Enabled);
		}
	}

	/*----------------------------------------------------------------------------------------*/
	/* PRIVATE METHODS                                                                        */
	/*----------------------------------------------------------------------------------------*/
	private void									Create(					Rect _Rect, Texture2D _BlurTexture, SlotsTypeInfo _TypeInfo, SlotsSoundStore _SoundStore, Action<int> _OnPageChanged)
	{
		// Stored first, so it is in place when CreateView makes its first UpdatePage call.
		m_OnPageChanged = _OnPageChanged;

		// The base window gets a callback that builds the content into the group and rect it
		// supplies.
		Create(
			_Rect,
			_BlurTexture,
			(_Group, _GroupRect) => CreateView(_Group, _GroupRect, _TypeInfo, _SoundStore));
	}

	private void									CreateView(				UINode _Group, Rect _Rect, SlotsTypeInfo _TypeInfo, SlotsSoundStore _SoundStore)
	{

		// Texts start empty; UpdatePage fills them from the current page's PageInfo.
		m_Title = UIText.Create(_Group, "title", new Rect(_Rect.x, _Rect.y + 25f, _Rect.width, 40f), string.Empty, UIRender.GetStyle("slots_dialog_title"));
		m_Subtitle = UIText.Create(_Group, "subtitle", new Rect(_Rect.x, _Rect.y + 65f, _Rect.width, 20f), string.Empty, UIRender.GetStyle("slots_dialog_subtitle"));
		
		// Vertical layout from the top edge: title at 25, subtitle at 65, pages from 85 down to
		// 125 above the bottom. The dots sit 116 above the bottom and the buttons 92 above it.
		m_PageView = UIPageView.Create(_Group, "page_view", new Rect(_Rect.x, _Rect.y + 85f, _Rect.width, _Rect.height - 210f), 0);

		UIPageDots.Create(_Group, "page_dots", new Rect(_Rect.x, _Rect.yMax - 116f, _Rect.width, 20f), UIRender.GetStyle("slots_page_dot"), 2f, m_PageView.Scroll);

		float buttonWidth = 300f;

		// The close button is 300 wide and centred. The click sound plays whenever a store was
		// given, but the hide runs only if the window still exists.
		UIButton.Create(_Group, "close", new Rect(_Rect.center.x - buttonWidth / 2f, _Rect.yMax - 92f, buttonWidth, 75f), Language.Get("GAME_RESUME_UPPER"), UIRender.GetStyle("slots_dialog_button"), () =>
		{
			if (_SoundStore != null)
			{
				_SoundStore.PlayPaytableClick();
			}
			if (this.IsNotNULL())
			{
				Hide(0.2f);
			}
		}, UIButtonHoverModificator.SoftDarkenColor);
		
		float arrowWidth = 70f;
		float arrowMargin = 35f;
		
		// Arrows are 70 square and sit 35 outside each side of the close button. They start with
		// the inactive style until UpdatePage runs.
		m_LeftArrowButton = UIButton.Create(_Group, "left", new Rect(_Rect.center.x - buttonWidth / 2f - arrowMargin - arrowWidth, _Rect.yMax - 92f, arrowWidth, arrowWidth), string.Empty, this.LeftArrowInactiveStyle, () =>
		{
			// Does nothing on the first page; otherwise scrolls to the previous page.
			if (m_PageView.CurrentPageIndex > 0)
			{
				m_PageView.Scroll.MoveTo(m_PageView[m_PageView.CurrentPageIndex - 1], false);
			}
		}, UIButtonHoverModificator.SoftDarkenColor);
		
		m_RightArrowButton = UIButton.Create(_Group, "right", new Rect(_Rect.center.x + buttonWidth / 2f + arrowMargin, _Rect.yMax - 92f, arrowWidth, arrowWidth), string.Empty, this.RightArrowInactiveStyle, () =>
		{
			// Does nothing on the last page; otherwise scrolls to the next page.
			if (m_PageView.CurrentPageIndex < m_PageView.Count - 1)
			{
				m_PageView.Scroll.MoveTo(m_PageView[m_PageView.CurrentPageIndex + 1], false);
			}
		}, UIButtonHoverModificator.SoftDarkenColor);

		// Pages must exist before UpdatePage runs, since it reads m_PageView[_PageIndex] and
		// searches m_PageInfos.
		CreatePages(_TypeInfo);

		m_PageView.OnPageChanged += UpdatePage;
		// Called once directly so the title, arrows and callback match the starting page before
		// any page change happens.
		UpdatePage(m_PageView.CurrentPageIndex);
	}

	private void									UpdatePage(				int _PageIndex)
	{
		// Matches by page node rather than by position in m_PageInfos. If no entry matches, the
		// title and subtitle keep their old text.
		PageInfo info = m_PageInfos.FirstOrDefault(_Info => _Info.Page.IsEqual(m_PageView[_PageIndex]));
		if (info != null)
		{		
			if (m_Title.IsNotNULL())
			{
				m_Title.Text = info.Title;
			}
			if (m_Subtitle.IsNotNULL())
			{
				m_Subtitle.Text = info.SubTitle;
			}
		}

		if (m_LeftArrowButton.IsNotNULL())
		{
			// Example with three pages: index 0 gives an inactive left and an active right arrow,
			// index 2 the reverse, and index 1 both active.
			m_LeftArrowButton.Style = _PageIndex > 0 ? this.LeftArrowActiveStyle : this.LeftArrowInactiveStyle;
		}
		if (m_RightArrowButton.IsNotNULL())
		{
			m_RightArrowButton.Style = _PageIndex < m_PageView.Count - 1 ? this.RightArrowActiveStyle : this.RightArrowInactiveStyle;
		}
		
		// The caller's callback also receives the starting index, from the first call in
		// CreateView.
		if (m_OnPageChanged != null)
		{
			m_OnPageChanged.Invoke(_PageIndex);
		}
	}

	/*----------------------------------------------------------------------------------------*/
	/* INFO PAGES                                                                          */
	/*----------------------------------------------------------------------------------------*/
	protected virtual void							CreatePages(			SlotsTypeInfo _TypeInfo)
	{
		// Page order is symbols, info, one or more lines pages, then jackpot. The symbols subtitle
		// appears only when the type has lines.
		CreateSymbolsPage(_TypeInfo.SlotsType, _TypeInfo.PayoutInfo, _TypeInfo.LinesCount > 0);

		CreateInfoPage(_TypeInfo.SlotsType);

		CreateLinesPages(_TypeInfo.LineDatas);

		CreateJackpotPage(_TypeInfo.SlotsType);
	}

	protected virtual void							CreatePage(				string _Title, string _Subtitle, Action<UINode, Rect> _CreateContent)
	{
		// Every page gets a PageInfo, with or without content, so UpdatePage can title it.
		var page = m_PageView.CreatePage();
		m_PageInfos.Add(new PageInfo(page, _Title, _Subtitle));

		if (_CreateContent != null)
		{
			// RectOffset takes left, right, top and bottom, so the content starts 20 below the
			// page's top edge.
			var contentRect = new RectOffset(0, 0, 20, 0).Remove(page.RectInLCS);
			_CreateContent(page, contentRect);
		}
	}

	protected virtual void							CreateSymbolsPage(		SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo, bool _Subtitle)
	{
		CreatePage(Language.Get("SLOTS_PAYTABLE_TITLE"), _Subtitle ? Language.Get("SLOTS_PAYOUT_DESCRIPTION") : string.Empty, (_Node, _Rect) =>
		{
			UISlotsPayTableItemsBase.CreateItemCostView(_Node, "symbols_page", _Rect, _SlotsType, _PayoutInfo);
		});
	}

	protected virtual void							CreateInfoPage(			SlotsType _SlotsType)
	{
		CreatePage(Language.Get("SLOTS_PAYTABLE_TITLE"), string.Empty, (_Node, _Rect) =>
		{
			UISlotsPayTableItemsBase.CreateBonusItemView(_Node, "info_page", _Rect, _SlotsType);
		});
	}

	protected virtual void							CreateJackpotPage(		SlotsType _SlotsType)
	{
		CreatePage(Language.Get("SLOTS_JACKPOT"), Language.Get("SLOTS_PAYTABLE_JACKPOT_SUBTITLE"), (_Node, _Rect) =>
		{
			// CreatePage runs this callback right away, so the jackpot page is recorded here for
			// SetJackpotPageEnabled.
			m_JackpotPage = _Node;

			UISlotsPayTableItemsBase.CreateJackpotView(m_JackpotPage, "jackpot_page", _Rect, _SlotsType);
		});
	}

	protected virtual void							CreateLinesPages(		LineData[] _LinesDatas)
	{ 
		int linesToRender = _LinesDatas.Length;
		// Each full page holds 25 cells, and merge is the remainder: how many lines may share a
		// cell. Example: 30 lines give one full page and merge 5. If five lines merge on that
		// page, it takes all 30 and the while loop is skipped. With no merges it takes 25, and the
		// while loop makes a second page for the last five.
		int linePagesCount = Mathf.FloorToInt(linesToRender / 25f);
		int merge = linesToRender - 25 * linePagesCount;

		int linesCount = 0;
		for (int j = 0; j < linePagesCount; ++j)
		{
			linesCount += CreateLinesPage(_LinesDatas, linesCount, 25, ref merge);
		}
		// Places the lines left after the full pages, one page per pass; with zero lines neither
		// loop runs.
		while (linesCount < linesToRender)
		{
			linesCount += CreateLinesPage(_LinesDatas, linesCount, 25, ref merge);
		}
	}
	
	private int										CreateLinesPage(		LineData[] _LinesData, int _Index, int _Count, ref int _Merge)
	{
		// Counts the lines placed, merged or not; null entries are skipped and not counted.
		int realCount = 0;
		var page = m_PageView.CreatePage();
		m_PageInfos.Add(new PageInfo(page, Language.Get("SLOTS_PAYTABLE_TITLE"), Language.Get("SLOTS_COMBINATION_DESCRIPTION")));

		var contentRect = new RectOffset(0, 0, 20, 0);
		// Content is at most 940 wide, centred horizontally in the page, then loses 20 from the
		// top.
		float rootWidth = Mathf.Min(940f, page.RectInLCS.width);
		var rootRect = new Rect(page.RectInLCS.x + (page.RectInLCS.width - rootWidth) / 2f, page.RectInLCS.y, rootWidth, page.RectInLCS.height);
		UINode rootContainer = UINode.Create(page, "root", contentRect.Remove(rootRect));
		rootContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		
		List<UISlotsPaytableLine> lines = new List<UISlotsPaytableLine>();
		for (int j = 0; j < _Count; j++)
		{
			int index = j + _Index;
			if (index < 0 || index >= _LinesData.Length)
			{
				break;
			}

			LineData lineData = _LinesData[index];
			if (lineData == null)
			{
				continue;
			}

			UISlotsPaytableLine lineContainer;
			// A line joins the previous cell only while merge allowance remains and that cell
			// accepts it. Raising _Count lets the page take one more line, so the page still
			// creates up to 25 cells.
			if (_Merge > 0 && lines.Count > 0 && lines[lines.Count - 1].CanAddLine(lineData))
			{
				--_Merge;
				++_Count;
				lineContainer = lines[lines.Count - 1];
			}
			else
			{
				lineContainer = UISlotsPaytableLine.Create(rootContainer, "paytable_line", new Rect());
				lines.Add(lineContainer);
			}

			++realCount;
			// The overall index is passed, so the label shows the line's number across all pages.
			lineContainer.AddLine(lineData, index);
		}

		// Every cell's size is fixed by the box sprite, so the first cell gives the size for all.
		UISize boxSize = (UISize)lines[0].RectInLCS.size;
		// Gaps spread a 5 by 5 grid of cells over the whole root. The size below works out to
		// exactly the root's size, so the offset is the root's top-left corner. Example: root
		// width 940 and cell width 170 give a horizontal gap of 22.5.
		UISize gap = new UISize((rootContainer.RectInLCS.width - (boxSize.width * 5f)) / 4f, (rootContainer.RectInLCS.height - (boxSize.height * 5f)) / 4f);

		UISize size = new UISize(boxSize.width * 5f + gap.width * 4f, boxSize.height * 5f + gap.height * 4f);

		Vector2 offset = new Vector2(rootContainer.RectInLCS.center.x - size.width / 2, rootContainer.RectInLCS.center.y - size.height / 2);

		for (int j = 0; j < lines.Count; ++j)
		{
			UINode container = lines[j];
			if (container.IsNULL())
			{
				continue;
			}

			// Cells fill columns first: j 0 to 4 go down the first column, and j 7 lands in row 2
			// of column 1.
			int row = j % 5;
			int column = j / 5;
			Vector2 containerOffset = new Vector2((boxSize.width + gap.width) * column, (boxSize.height + gap.height) * row);
			container.Offset = offset + containerOffset;
		}

		return realCount;
	}

	/*----------------------------------------------------------------------------------------*/
	/* PRIVATE VARIABLES                                                                      */
	/*----------------------------------------------------------------------------------------*/
	private class PageInfo
	{
		/// <summary>
		/// Pairs a page node with the title and subtitle that UpdatePage shows for it.
		/// </summary>
		public PageInfo(UINode _Page, string _Title, string _SubTitle)
		{
			this.Page = _Page;
			this.Title = _Title;
			this.SubTitle = _SubTitle;
		}

		public UINode Page { get; private set; }
		public string Title { get; private set; }
		public string SubTitle { get; private set; }
	}

	/// <summary>
	/// Filled in page creation order and searched by UpdatePage.
	/// </summary>
	private readonly List<PageInfo>					m_PageInfos = new List<PageInfo>();
	
	private UINode									m_JackpotPage;
	private UIPageView								m_PageView;
	private UIText									m_Title;
	private UIText									m_Subtitle;
	private UIButton								m_LeftArrowButton;
	private UIButton								m_RightArrowButton;

	/// <summary>
	/// The caller's callback, run with the new page index at the end of each UpdatePage.
	/// </summary>
	private Action<int>								m_OnPageChanged;
}
