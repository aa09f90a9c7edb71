/*
 * Describes a card shoe: how many packs it holds, how many cards remain and a threshold, with
 * ThresholdInverse giving the cards beyond that threshold. Full and Empty both use six packs, with
 * 312 and 0 cards.
 */
using UnityEngine;

using System;
using System.Xml.Linq;

public class ShoeInfo {
	#region Properties

	public Int32 Cards;
	public Int32 Packs = 6;
	public Int32 Threshold;
	/// <summary>
	/// Example: 312 cards and a threshold of 60 give 252.
	/// </summary>
	public Int32 ThresholdInverse { get { return Cards - Threshold; } }

	#endregion // Properties

	#region Operations

	public ShoeInfo() {}

	public ShoeInfo(Int32 _Packs, Int32 _Cards, Int32 _Threshold) {
		Packs     = _Packs;
		Cards     = _Cards;
		Threshold = _Threshold;
	}

	public static ShoeInfo Full() {
		return new ShoeInfo { Packs = 6, Cards = 312 };
	}

	public static ShoeInfo Empty() {
		return new ShoeInfo { Packs = 6, Cards = 0 };
	}

	public static ShoeInfo ParseShoe(XElement _Node) {
		// Returns null for a missing node. Missing attributes read as 0, so Packs becomes 0 rather
		// than the field default of 6.
		if (_Node == null)
			return null;
		return new ShoeInfo {
			Packs = _Node.GetIntAttr("PACKS", 0),
			Cards = _Node.GetIntAttr("CARDS", 0),
			Threshold = _Node.GetIntAttr("THRESHOLD", 0)
		};
	}

	public override String ToString() {
		return "[Shoe] Cards = " + Cards + "; Packs = " + Packs + "; Threshold = " + Threshold + "; InverseThreshold = " + ThresholdInverse;
	}
	#endregion //Operations
}
