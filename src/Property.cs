/*
 * Holds a player's bought and given counts for one item type, read from XML property elements, and
 * offers lookups that filter an array of properties by shop group or type ID.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using System.Collections.Generic;

public class Property {
	public readonly string TypeID;
	public readonly int BoughtCount;
	public readonly int GivenCount;

	/// <summary>
	/// Leaves TypeID null and both counts at zero.
	/// </summary>
	public Property() {
	}

	public Property(string _TypeID) {
		TypeID = _TypeID;
	}

	private Property(XElement _Property) {
		if (null == _Property)
			throw new Exception("Error in XML-response format: Node property not found");

		TypeID = _Property.GetStrAttr("TYPEID");
		// Missing BOUGHT or GIVEN read as 0, so BOUGHT="3" alone gives Count 3.
		BoughtCount = _Property.GetIntAttr("BOUGHT", 0);
		GivenCount = _Property.GetIntAttr("GIVEN", 0);
	}

	public int Count { get { return BoughtCount + GivenCount; } }


	/// <summary>
	/// A null sequence yields an empty array rather than null.
	/// </summary>
	public static Property[] ParseAll(IEnumerable<XElement> _Properties) {
		var _PropertyList = new List<Property>();
		if ( _Properties != null )
		{
			foreach (XElement _Property in _Properties)
			{
				_PropertyList.Add(new Property(_Property));
			}
		}
		return _PropertyList.ToArray();
	}

	/// <summary>
	/// Keeps only properties whose type ID maps to a shop item in _Group; type IDs unknown to
	/// ShopManager are dropped.
	/// </summary>
	public static Property[] GetPropertyByGroup(Property[] _Property, ShopClass _Group) {
		var resultList = new List<Property>();
		if (_Property != null) {
			foreach (var tmpProperty in _Property) {
				var tmpShopItem = ShopManager.instance.GetItemByTypeID(tmpProperty.TypeID);
				if (tmpShopItem == null || tmpShopItem.ClassID != _Group.ID)
					continue;

				resultList.Add(tmpProperty);
			}
		}
		return resultList.ToArray();
	}

	public static Property GetPropertyByTypeID(Property[] _Property, string _TypeID) {
		if (_Property != null)
			foreach (var tmpProperty in _Property)
				if (tmpProperty.TypeID == _TypeID)
					return tmpProperty;

		// Never returns null: with no match it returns a fresh Property for _TypeID with zero
		// counts.
		return new Property(_TypeID);
	}
}
