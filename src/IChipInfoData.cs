using System.Xml.Serialization;

using UnityEngine;

using HtmlAgilityPack;

/// <summary>
/// Interface with logic required for FLEX preset chips deal
/// </summary>
public interface IChipInfoData
{
	/// <summary>
	/// Chip denominations used to deal preset chips.
	/// </summary>
	long[] ChipCategories();
	ChipType GetChipTypeByCost(long _Cost);
	long GetChipCostByType(ChipType _Type);
	float ChipWidth();

	int GetMaxChipNominalTextLength();
}
