/*
 * Holds a reward of chips, coins, tickets and item entries, built from XML elements by Parse. Each
 * element's TYPE attribute, compared case-insensitively, selects which total its AMOUNT adds to,
 * and property elements become item entries. Items are checked against the ShopManager catalogue
 * only when read, so FirstItem, NumTypes and GetShopItems ignore entries whose type ID the shop
 * does not know.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class Reward {
	#region Nested class: Property

	public class Property {
		public String TypeID;
		public Int64  Count = 1;
	}

	#endregion // Nested class: Property

	#region Properties

	public Int64  Chips   { get; set; }
	public Int64  Coins   { get; set; }
	public Int64  Tickets { get; set; }
	public Property[] Items { get; set; }

	public Int32 NumTypes { get {
			// Counts each positive currency total, plus one if any item is known to the shop, so
			// the result ranges from 0 to 4.
			var count = 0;

			if (Chips > 0)
				++count;
			if (Coins > 0)
				++count;
			if (Tickets > 0)
				++count;
			if (FirstItem != null)
				++count;

			return count;
		} }

	public Property FirstItem { get { return Items.FirstOrDefault(_Item => ShopManager.instance.GetItemByTypeID(_Item.TypeID) != null); } }

	#endregion // Properties

	#region Operations

	public Reward() {
		// Starts with an empty item array so that FirstItem and GetShopItems can enumerate it.
		Items = new Property[0];
	}

	public Reward(Int64 _Chips, Int64 _Coins, Int64 _Tickets, Property[] _Items) {
		Chips   = _Chips;
		Coins   = _Coins;
		Tickets = _Tickets;
		Items   = _Items;
	}

	public static Reward Parse(IEnumerable<XElement> _Rewards) {
		if (_Rewards == null)
			return new Reward();

		// Elements of type gold feed the Coins total and scratch feeds Tickets; unknown types are
		// skipped.
		Int64 chips   = 0;
		Int64 gold    = 0;
		Int64 tickets = 0;
		var list = new List<Property>();

		foreach (var item in _Rewards) {
			switch (item.GetStrAttr("TYPE", String.Empty).ToLowerInvariant()) {
				case "chips":
					chips += item.GetLongAttr("AMOUNT", 0);
					break;
				case "gold":
					gold += item.GetLongAttr("AMOUNT", 0);
					break;
				case "scratch":
					tickets += item.GetLongAttr("AMOUNT", 0);
					break;
				case "property":
					// A property amount defaults to 1 when absent. Entries with no ID or a
					// non-positive count are dropped, while repeated IDs stay as separate entries.
					var property = new Property {TypeID = item.GetStrAttr("ID", String.Empty), Count = item.GetLongAttr("AMOUNT", 1)};
					if (property.Count > 0 && !String.IsNullOrEmpty(property.TypeID))
						list.Add(property);
					break;
			}
		}

		return new Reward(chips, gold, tickets, list.ToArray());
	}

	public List<ShopItem> GetShopItems() {
		var result = new List<ShopItem>();

		foreach (var property in Items) {
			var shopItem = ShopManager.instance.GetItemByTypeID(property.TypeID);
			if (shopItem != null)
				result.Add(shopItem);
		}

		return result;
	}

	#endregion // Operations
}
