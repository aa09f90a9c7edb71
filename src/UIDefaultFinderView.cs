/*
 * Collapsible search bar placed over a UIObjectsList. Each change to the query text is forwarded
 * to the list's SearchManual, and showing or hiding the bar shifts and resizes the list so the two
 * do not overlap. The bar starts hidden and is driven by whichever toggle is assigned to
 * FinderToggle.
 */
using UnityEngine;

public class UIDefaultFinderView : UIFinderView
{
	private UITextField m_QueryField;

	private UIToggle m_FinderToggle;

	public UIToggle FinderToggle
	{
		get
		{
			return m_FinderToggle;
		}
		set
		{
			// Detaching the old toggle first keeps only the current toggle wired to
			// ToggleSearchPanel.
			if (m_FinderToggle.IsNotNULL())
			{
				m_FinderToggle.Changed = null;
			}
			m_FinderToggle = value;
			if (m_FinderToggle.IsNotNULL())
			{
				m_FinderToggle.Changed = ToggleSearchPanel;
			}
		}
	}

	public static UIDefaultFinderView Create(UINode _Group, string _ID, Rect _Rect, UIObjectsList _List)
	{
		UIDefaultFinderView uIDefaultFinderView = UITools.CreateObject<UIDefaultFinderView>(_Group, _ID);
		uIDefaultFinderView.Create(_Rect, _List);
		return uIDefaultFinderView;
	}

	protected override void Create(Rect _Rect, UIObjectsList _List)
	{
		base.Create(_Rect, _List);
		UINode finderView = UINode.Create(this, "finder_view", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 96f));
		UIImage.Create(finderView, "background", finderView.RectInLCS, UIRender.GetStyle("table_cell_toggle"));
		m_QueryField = UITextField.Create(finderView, "searchfield", new Rect(5f, 12f, finderView.RectInLCS.width - 20f, 42f), string.Empty, Language.Get("GENERAL_SEARCH"), UIRender.GetStyle("menu_search"), 100);
		m_QueryField.TextChanged += delegate(string _Query)
		{
			m_List.SearchManual(_Query);
		};
		UIText.Create(finderView, "helper", new Rect(5f, 55f, finderView.RectInLCS.width - 20f, 32f), Language.Get("GENERAL_SEARCH_HELP"), UIRender.GetStyle("menu_search_helper"));
		base.gameObject.SetActive(value: false);
	}

	public void ToggleSearchPanel(bool _Enabled)
	{
		// Returning when the state is unchanged keeps repeated calls from shifting the list twice.
		if (_Enabled == base.gameObject.activeSelf)
		{
			return;
		}
		if (m_FinderToggle.IsNotNULL())
		{
			m_FinderToggle.Toggled = _Enabled;
		}
		// Without a list the toggle still mirrors the request, but the bar stays as it was.
		if (!m_List.IsNotNULL())
		{
			return;
		}
		base.gameObject.SetActive(_Enabled);
		if (_Enabled)
		{
			// Showing pushes the list down by this bar's height H and shrinks it by H (y 100,
			// height 500 with H = 96 becomes y 196, height 404); hiding below undoes exactly that.
			m_List.Rect = new Rect(m_List.Rect.x, m_List.Rect.y + Rect.height, m_List.Rect.width, m_List.Rect.height - Rect.height);
		}
		else
		{
			m_List.Rect = new Rect(m_List.Rect.x, m_List.Rect.y - Rect.height, m_List.Rect.width, m_List.Rect.height + Rect.height);
		}
	}

	public void ResetQuery()
	{
		if (m_QueryField.IsNotNULL())
		{
			m_QueryField.Text = string.Empty;
		}
	}
}
