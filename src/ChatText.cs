using System;
using UnityEngine;

/// <summary>
/// One line of a table chat: a player's message, a sticker, or a dealer notice (Nick is then the
/// dealer's name and PlayerID stays 0). A negative StickerID means the line has no sticker.
/// Observer marks a message from someone not seated at the table.
/// </summary>
public class ChatText : UIChat.IEntity
{
	public string Text { get; set; }

	public string Nick { get; set; }

	public ulong PlayerID { get; set; }

	public int StickerID { get; set; } = -1;

	public bool Observer { get; set; }

	public DateTime Date { get; set; } = DateTime.Now;

	public UIChatNode Create(UINode _Group, string _ID, Rect _Rect)
	{
		return UIChatText.Create(_Group, _ID, _Rect, this);
	}
}
