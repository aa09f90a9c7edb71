using UnityEngine;

// Pay table window for unicorn kingdom slots.
public class UISlotsPaytableWindowUnicornKingdom : UISlotsPaytableWindow
{
	/// <summary>
	/// The order of the calls below sets the order of the pages in the window.
	/// </summary>
	protected override void CreatePages(SlotsTypeInfo _TypeInfo)
	{
		//Пейтаблица.
		CreateSymbolsPage(_TypeInfo.SlotsType, _TypeInfo.PayoutInfo, true);

		//Инфо страница.
		CreateInfoPage(_TypeInfo.SlotsType);

		//бесплатные спины
		CreateFreeSpinPage();

		//Страницы с анимациями на линиях.
		CreateLinesPages(_TypeInfo.LineDatas);

		//Страница джекпотов.   
		CreateJackpotPage(_TypeInfo.SlotsType);
	}

	private void CreateFreeSpinPage()
	{
		// The page content is created through a callback that receives the page node and rect.
		CreatePage(Language.Get("SLOTS_PAYTABLE_TITLE"), string.Empty, (_Node, _Rect) => UISlotsPayTableFreeSpinPageUnicornKingdom.Create(_Node, "free_spins_page", _Rect));
	}
}
