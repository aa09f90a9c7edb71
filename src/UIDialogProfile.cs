/*
 * Opens a player profile modal sized from the camera. It is parented to the table, or to the
 * account's dialog holder when there is no table. CreateContent builds the profile at once for the
 * account's own player. For any other player it shows a loader, sends FindUsers with the player's
 * ID, and builds the profile from the first result. It falls back to the passed player when the
 * lookup fails or returns nothing.
 */
using UnityEngine;
using System;

using Network;
using Network.Packets;

public class UIDialogProfile
{
	public static string ID	{ get { return "UIDialogProfile_{0}"; } }
	/// <summary>
	/// Full camera width minus 40, with a height capped at 580 and kept 120 under the camera
	/// height. For example, a 640-high camera gives 520.
	/// </summary>
	public static UISize DialogSize { get { return new UISize(UICamera.width - 40.0f, Mathf.Min(580.0f, UICamera.height - 120.0f)); } }

	public static UIDialogModal Instantiate(Table __Table, PlayerInfo __Player)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate
			{
				if(dialog.IsNotNULL())
					dialog.Remove();
			};

		dialog = UIDialogModal.Instantiate(string.Format(ID, __Player.ID), __Table.IsNotNULL() ? __Table : Account.instance.DialogHolder, DialogSize, delegate(Rect __DialogRect)
			{
				return CreateContent(null, __DialogRect, __Table, __Player, close);
			}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
		return dialog;
	}

	public static UINode CreateContent(UINode __Root, Rect __Rect, Table __Table, PlayerInfo __Player, System.Action __Close)
	{
		return UIWindowFrame.Create(__Root, "window", __Rect,
			delegate (UINode ___Frame, Rect ___FrameRect)
			{
				var __Content = UINode.Create(___Frame, "frame", ___FrameRect);

				// The inner frame is 35 narrower and 38 shorter than the dialog. The horizontal
				// centring offset is reused as the top offset.
				float __Width = DialogSize.width - 35.0f, __Height = DialogSize.height - 38.0f;
				float __Offset = (___FrameRect.width - __Width) / 2.0f;

				UIUtils.CreateInnerFrame(__Content, new Rect(__Offset, __Offset, __Width, __Height), delegate (Rect ____Area)
					{
						if (__Player.IsAccount)
						{
							CreateProfileView(__Table, __Player, ____Area, __Content, __Close);
						}
						else
						{
							var loader = UILoader.Create(__Content, "loader", ____Area);
							System.Action<PlayerInfo[]> createProfileView = delegate (PlayerInfo[] __Players)
							{
								// Drops a reply that arrives after the loader has been removed.
								if (loader.IsNULL())
									return;

								loader.Remove();
								CreateProfileView(__Table, __Players != null && __Players.Length > 0 ? __Players[0] : __Player, ____Area, __Content, __Close);
							};

							// Errors call the same handler with null, which falls back to the
							// player passed in.
							GameClient.instance.Send(new FindUsers(__Player.ID, createProfileView, delegate (string __Error) { createProfileView(null); }));
						}
					});

				return __Content.Rect;
			}, __Close);
	}

	private static void CreateProfileView(Table __Table, PlayerInfo __Player, Rect __Area, UINode __Content, System.Action __Close)
	{
		// The profile is created as the draggable's movable content, and clipping is enabled on
		// the draggable afterwards.
		UIDraggable draggable = UIDraggable.Create(__Content, "profile", __Area, new Vector2(0.0f, 1.0f), UIDraggable.DraggableBehavior.None);

		StatisticManager.LogUIProfilePageOpen(__Player, __Table, "info", false, false);
		draggable.Movable = UIPlayerProfile.Create(draggable, "content", draggable.RectInLCS, __Player, __Close, UIPlayerProfile.ActionBlock.ShowWithText, true, false, __Table, null,  null, null, null, __Close);
		draggable.EnableAttribute(UIAttributeClipping.ID, true);
	}
}
