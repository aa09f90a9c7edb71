/*
 * Opens a closable dialog that lists other games in a window frame, and tells callers whether
 * enough such games exist to show it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDialogMoreApps
{
	public static void Instantiate()
	{
		UIDialogModal dialog = null;

		// The closure reads dialog when it is called, after Instantiate has assigned it.
		System.Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(
			_ID: "DialogMoreGames",
			_DefSize: new UISize(UICamera.width - 40f, Mathf.Min(580f, UICamera.height - 60f)),
			_CreateContent: (_DialogRect) => UIWindowFrame.Create(null, "window", _DialogRect, (_Frame, _FrameRect) => UIMoreApps.Create(_Frame, "more_games", _FrameRect, EnabledBannerGames).Rect, close),
			_CanClose: true);
	}
	
	/// <summary>
	/// Needs more than two entries; a null list counts as no.
	/// </summary>
	public static bool CanShow { get { var enabledBannerGames = EnabledBannerGames; return enabledBannerGames != null && enabledBannerGames.Count() > 2; } }
	private static IEnumerable<GameInfo> EnabledBannerGames { get
		{
			var games = Account.instance.GetGames(GameInfo.EnabledAsApp, GameInfo.ByPriorityAndCurAppsOrder(true));
			// Keeps this app's own entry, games with no Games list, and games that list any ID not
			// in AppConfig.GAMES_ID.
			return games == null ? null : games.Where(x => x.ID == AppConfig.APP_ID || x.Games == null || x.Games.Any(y => !AppConfig.GAMES_ID.Contains(y)));
		} }
}
