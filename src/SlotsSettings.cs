/*
 * Slots game settings built from the login response, with their own rate-me money key. Each
 * construction replaces the static Instance.
 */
using static Network.Packets.Login;
using UnityEngine;

public class SlotsSettings : GameSettings
{
	public SlotsSettings(ResponseArgs _Response) : base(GameID.SLOTS, _Response)
	{
		Instance = this;
	}

	public static SlotsSettings Instance { get; private set; }

	protected override string RATE_ME_MAX_USER_MONEY_KEY { get { return "SLOTS_RATEME_MAX_USER_MONEY"; } }
}
