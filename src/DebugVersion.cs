/*
 * Rewrites the attached GUIText every frame with the connected server ID, invariant-culture local
 * time, app version and build time.
 */
using System;
using System.Globalization;

using UnityEngine;


public class DebugVersion : MonoBehaviour
{
	void Update()
	{
		GetComponent<GUIText>().text = String.Format("server:{0} time:{1} ver:{2} build:{3}", GameClient.ConnectedServerID, DateTime.Now.ToString(CultureInfo.InvariantCulture), Application.version, AppConfig.BUILD_TIME);
	}
}
