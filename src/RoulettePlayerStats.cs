/*
 * Roulette player stats; both constructors defer entirely to PlayerStats.
 */
using System.Xml.Linq;

public class RoulettePlayerStats : PlayerStats
{
    public RoulettePlayerStats(XElement _PlayerStats) : base(_PlayerStats)
    {
    }

    public RoulettePlayerStats()
    {
    }
}
