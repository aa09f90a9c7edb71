/*
 * Builds cup descriptions from XML attributes and collects them into a lookup keyed by cup ID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class CupInfo
{
	public int ID;

	public int Icon;

	public int PedestalID;

	public string Title;

	public CupInfo()
	{
	}

	public CupInfo(XElement _CupInfo)
	{
		if (_CupInfo == null)
		{
			throw new Exception("Error in XML-response format: CupInfo not found");
		}
		// A missing attribute falls back to 0 or an empty title.
		this.ID = _CupInfo.GetIntAttr("ID", 0);
		this.Icon = _CupInfo.GetIntAttr("PIC_ID", 0);
		this.PedestalID = _CupInfo.GetIntAttr("PEDESTAL", 0);
		this.Title = _CupInfo.GetStrAttr("TITLE", string.Empty);
	}

	/// <summary>
	/// A null sequence gives an empty dictionary; for duplicate IDs the first cup is kept, and a
	/// null element throws.
	/// </summary>
	public static Dictionary<int, CupInfo> ParseAll(IEnumerable<XElement> _Cups)
	{
		Dictionary<int, CupInfo> dictionary = new Dictionary<int, CupInfo>();
		if (_Cups != null)
		{
			foreach (XElement xelement in _Cups)
			{
				CupInfo cupInfo = new CupInfo(xelement);
				if (!dictionary.ContainsKey(cupInfo.ID))
				{
					dictionary.Add(cupInfo.ID, cupInfo);
				}
			}
		}
		return dictionary;
	}
}
