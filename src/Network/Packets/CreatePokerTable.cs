/*
 * Builds a CREATEPRIVATEDESK command from the table options and reads the server reply to get the
 * new desk id. The constructor passes the built command to the base packet. It wraps the success
 * callback so that it reports m_DeskId. ResponseParser sets m_DeskId only when the reply has CODE
 * OK and a /R/P/DESK element. An ERROR reply stores its MSG, and a malformed reply is logged and
 * replaced with a localized error message.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class CreatePokerTable : Packet
	{
	    /// <summary>
	    /// Stays 0 until an OK reply with a DESK element is parsed.
	    /// </summary>
	    private ulong m_DeskId;

		public CreatePokerTable(GameID _GameID, PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, double _MinBet, int _Places, PokerSpeedType _Speed, bool _Pro, Action<ulong> _Success, Action<string> _Failed, Action _Cancel)
			: base(GetCommand(_GameID, _DeskSelectionType, _Difficulty, _MinBet, _Places, _Speed, _Pro), null, _Failed, _Cancel)
		{
			// The base gets null for success because the desk id is known only after parsing, and
			// this closure reads m_DeskId when it runs.
			Success = () =>
			          {
			              if (_Success != null)
			              {
			                  _Success(m_DeskId);
			              }
			          };
		}

		/// <summary>
		/// Each option ends with a space, so the result has a trailing space. For example, Inserts
		/// selection, a game id whose value is 1, min bet 10, not pro, 6 places and NORMAL speed
		/// give "CREATEPRIVATEDESK -T1 -b10 -n6 -s0 ".
		/// </summary>
		private static string GetCommand(GameID _GameID, PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, double _MinBet, int _Places, PokerSpeedType _Speed, bool _Pro)
		{
			var command = "CREATEPRIVATEDESK ";
			command += string.Format("-T{0} ", (uint)_GameID);

			// bet or difficulty
			if (_DeskSelectionType == PokerDeskSelectionType.Inserts)
			{
				command += string.Format("-b{0} ", _MinBet);
			}

			// A pro table adds just -P1 and skips the difficulty, places and speed options.
			if (_Pro)
			{
				command += "-P1 ";
			}
			else
			{
				if (_DeskSelectionType == PokerDeskSelectionType.Difficulty)
				{
					// Sends the difficulty's numeric value plus one, so an enum value of 0 becomes
					// -a1.
					command += string.Format("-a{0} ", (_Difficulty + 1).ToString("D"));
				}

				command += string.Format("-n{0} ", _Places);

				// Any speed other than NORMAL or FAST adds no -s option.
				switch (_Speed)
				{
					case PokerSpeedType.NORMAL:
						command += "-s0 ";
						break;
					case PokerSpeedType.FAST:
						command += "-s1 ";
						break;
				}
			}

			return command;
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				// Without an /R/R element the method returns having set neither IsOK nor ErrorMSG.
				var r_r = _Packet.SelectSingleElement("/R/R");
				if (r_r != null)
				{
					var responceCode = r_r.Attribute("CODE");
					if (responceCode != null)
					{
					    if (responceCode.Value == "ERROR")
					    {
					        ErrorMSG = r_r.GetStrAttr("MSG");
					    }
					    else if (responceCode.Value == "OK")
					    {
					        var r_p_desk = _Packet.SelectSingleElement("/R/P/DESK");

					        if (r_p_desk != null)
					        {
					            IsOK = true;
					            m_DeskId = r_p_desk.GetULongAttr("ID");
					        }
					        else
					        {
					            throw new Exception("Error in CREATEPRIVATEDESK: can't find 'DESK' node");
					        }
					    }
					}
					else
					{
						throw new Exception("Error in CREATEPRIVATEDESK: can't find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _Exception)
			{
				Print.LogException(_Exception);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
