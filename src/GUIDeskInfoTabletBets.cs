/// <summary>
/// Table bets info panel; Init(Bets) must be called, not the base Init, so m_Bets is set before
/// CreateUI reads it.
/// </summary>
public class GUIDeskInfoTabletBets : GUIDeskInfoTablet
{
	Bets			m_Bets;
	UITabloTableBets	m_UITableBets;

	public void Init(Bets _Bets)
	{
		m_Bets = _Bets;

		Init();
	}

    protected override void CreateUI(UINode _Group, UnityEngine.Rect _Rect)
	{
		m_UITableBets = UITabloTableBets.Create(_Group, "bets_info", _Rect, m_Bets);
	}

	protected override void DoDestroy()
	{
		// The live bets node stays for the redraw on enable and goes with the tablet.
		if(ExtensionUINode.IsNotNULL(m_UITableBets))
			m_UITableBets.Remove(-1);
	}
}
