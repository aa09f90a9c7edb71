/*
 * Holds a user's push-notification switches, parsed from the attributes of one XML node.
 */
using System;
using System.Xml.Linq;

public class PushSettings {
	
	public PushSettings() {
	}

	public bool ReceiveDailyBonus { get; set; }

	public bool ReceiveFriendsActivity { get; set; }

	public bool ReceiveGifts { get; set; }

	public bool ReceiveInvites { get; set; }

	public bool ReceiveMessages { get; set; }

	public static PushSettings Parse(XElement _Node) {
		if (null == _Node)
			throw new Exception("Error in XML-response format: PUSHES not found");

		// Each switch is true only when its attribute is exactly 1, so a missing attribute or a
		// value like 2 gives false.
		var _Result = new PushSettings {
			ReceiveDailyBonus = _Node.GetIntAttr("DAILY_BONUS_ENABLED", 0) == 1,
			ReceiveFriendsActivity = _Node.GetIntAttr("NEW_FRIENDS_ENABLED", 0) == 1,
			ReceiveMessages = _Node.GetIntAttr("MESSAGES_ENABLED", 0) == 1,
			ReceiveGifts = _Node.GetIntAttr("GIFTS_AND_TRANSFERS_ENABLED", 0) == 1,
			ReceiveInvites = _Node.GetIntAttr("INVITES_ENABLED", 0) == 1
		};

		return _Result;
	}
}
