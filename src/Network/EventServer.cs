/*
 * Records which server the client is connected to. When the reply has /R/R and a /R/P/SERVER
 * element, its SERVERID is stored in GameClient.ConnectedServerID at once. Every path returns
 * null, so callers get no deferred action.
 */
using System;
using System.Xml.Linq;
using Core;

namespace Network
{
	public class EventServer : NetEvent
	{
		public EventServer()
		{ }

		public System.Action ParseEvent(long _Time, XContainer _Node)
		{
		    try
		    {
                var responseNode = _Node.SelectSingleElement("/R/R");
                if (responseNode == null)
                    return null;

                var serverNode = _Node.SelectSingleElement("/R/P/SERVER");
                if (serverNode != null)
                {
                    GameClient.ConnectedServerID = serverNode.GetStrAttr("SERVERID");
                    return null;
                }
			}
			catch (Exception e)
			{
			    // Exceptions are logged with their message only and the method still returns null.
			    Print.LogError("EventServer process exception: " + e.Message);
			}
			return null;
		}
	}
}
