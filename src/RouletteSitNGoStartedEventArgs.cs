/*
 * Holds the notification data for a started roulette sit-n-go, built on the generic
 * tournament-started args with RouletteSitNGoInfo. Its display properties are computed on each
 * read from remote config, localized strings and the atlas. They are marked XmlIgnore, so
 * serialization keeps only the base data.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class RouletteSitNGoStartedEventArgs : TournamentStartedEventArgs<RouletteSitNGoInfo>
{
	/// <summary>
	/// XmlSerializer needs a parameterless constructor to rebuild this object.
	/// </summary>
	public RouletteSitNGoStartedEventArgs()
	{
	}

	public RouletteSitNGoStartedEventArgs(bool _Offline, RouletteSitNGoInfo _Info) : base(_Offline, _Info)
	{
	}

	[XmlIgnore]
	public override int HideTimeout
	{
		get
		{
			return RemoteConfig.HideTimeoutRouletteSitNGoNotification;
		}
	}

	[XmlIgnore]
	public override string LogStatID
	{
		get
		{
			return "roulette_sitngo_started_notification";
		}
	}

	[XmlIgnore]
	public override UIStyle Icon
	{
		get
		{
			return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_roulette", true);
		}
	}

	[XmlIgnore]
	public override string TableTitle
	{
		get
		{
			return Language.Get("ROULETTE_SITNGO_TITLE", false, null).ToUpperInvariant();
		}
	}

	[XmlIgnore]
	public override string TableSubtitle
	{
		get
		{
			return Language.Get("TOURNAMENTS_ROULETTE_DESCRIPTION_SHORT", false, null);
		}
	}

	[XmlIgnore]
	public override string ModalTitle
	{
		get
		{
			return Language.Get("NOTIFICATION_ROULETTE_TOURNAMENT_STARTED_TITLE", false, null);
		}
	}
}
