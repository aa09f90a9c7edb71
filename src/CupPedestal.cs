/*
 * Reads a cup pedestal's display settings from XML: icon, border insets, text and badge colors,
 * and an optional one-pixel text shadow. ParseAll collects the pedestals by ID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class CupPedestal
{
	public int ID;

	public int Icon;

	public Color FontColor;

	public Color ShadowColor;

	public UITextEffect TextEffect;

	public Vector2 ShadowOffset;

	public Color BadgeColor;

	public Color BadgeFontColor;

	public int BorderLeft;

	public int BorderRight;

	public int BorderTop;

	public int BorderBottom;

	public CupPedestal()
	{
	}

	public CupPedestal(XElement _Pedestal)
	{
		if (_Pedestal == null)
		{
			throw new Exception("Error in XML-response format: PEDESTAL_TYPE not found");
		}
		this.ID = _Pedestal.GetIntAttr("ID", 0);
		this.Icon = _Pedestal.GetIntAttr("PIC_ID", 0);
		// Built-in border insets, used for any side the BORDER child leaves out or when there is
		// no BORDER child at all.
		this.BorderLeft = 46;
		this.BorderRight = 18;
		this.BorderTop = 32;
		this.BorderBottom = 18;
		XElement border = _Pedestal.SelectSingleElement("BORDER", null);
		if (border != null)
		{
			this.BorderLeft = border.GetIntAttr("LEFT", this.BorderLeft);
			this.BorderRight = border.GetIntAttr("RIGHT", this.BorderRight);
			this.BorderTop = border.GetIntAttr("TOP", this.BorderTop);
			this.BorderBottom = border.GetIntAttr("BOTTOM", this.BorderBottom);
		}
		// The color strings given here are fallbacks for missing attributes and go through
		// Utility.Str2Color.
		this.FontColor = Utility.Str2Color(_Pedestal.GetStrAttr("FONT_COLOR", "#FFFFFFFFF"));
		this.ShadowColor = Utility.Str2Color(_Pedestal.GetStrAttr("SHADOW_COLOR", "#00000077"));
		this.BadgeColor = Utility.Str2Color(_Pedestal.GetStrAttr("BADGE_COLOR", "#FFFFFFFFF"));
		this.BadgeFontColor = Utility.Str2Color(_Pedestal.GetStrAttr("BADGE_FONT_COLOR", "#FFFFFFFFF"));
		// Trimmed and lowercased, so " Up " counts as "up"; any value other than "up" or "down"
		// turns the shadow off and leaves ShadowOffset at zero.
		string text = _Pedestal.GetStrAttr("SHADOW_DIR", "none").Trim().ToLower();
		if (text == "up")
		{
			this.TextEffect = UITextEffect.Shadow;
			this.ShadowOffset = new Vector2(0f, -1f);
		}
		else if (text == "down")
		{
			this.TextEffect = UITextEffect.Shadow;
			this.ShadowOffset = new Vector2(0f, 1f);
		}
		else
		{
			this.TextEffect = UITextEffect.None;
		}
	}

	/// <summary>
	/// Builds a new RectOffset on each read from the four border fields.
	/// </summary>
	public RectOffset Border
	{
		get
		{
			return new RectOffset(this.BorderLeft, this.BorderRight, this.BorderTop, this.BorderBottom);
		}
	}

	public static Dictionary<int, CupPedestal> ParseAll(IEnumerable<XElement> _Pedestals)
	{
		Dictionary<int, CupPedestal> dictionary = new Dictionary<int, CupPedestal>();
		if (_Pedestals != null)
		{
			foreach (XElement pedestalNode in _Pedestals)
			{
				CupPedestal cupPedestal = new CupPedestal(pedestalNode);
				// The check keeps the first pedestal for a repeated ID, so the indexer never
				// overwrites one.
				if (!dictionary.ContainsKey(cupPedestal.ID))
				{
					dictionary[cupPedestal.ID] = cupPedestal;
				}
			}
		}
		return dictionary;
	}
}
