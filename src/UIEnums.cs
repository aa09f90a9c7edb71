/*
 * UI enums for text alignment, text direction runs, input field kinds, mini buttons and
 * notification looks, perspective rendering modes, and a struct of perspective data.
 */
using System;

public enum HorizontalAlignment
{
	Left,
	Center,
	Right
}

public enum CharHunkDirection
{
	LeftToRight,
	RightToLeft,
	Neutral,
	Weak,
	Paired
}

internal enum InputFieldType
{
	TextField,
	YesNoQuestion,
	RateField
}

public enum MiniButtonType
{
	SignIn,
	Tutorial,
	Tournaments,
	Bonus,
	Store,
	Offerwall,
	Lottery,
	DailyBonus,
	MoreGames
}

public enum NotificationButtonStyle
{
	GREEN,
	BLUE,
	DISABLED
}

/// <summary>
/// Each value is a single bit, so one style can combine icon, content and control.
/// </summary>
[Flags]
public enum NotificationStyle
{
	None = 0x0,
	Icon = 0x1,
	Content = 0x2,
	Control = 0x4
}

public enum PerspectiveRendererType
{
	Auto,
	/// <summary>
	/// Another name for Auto; both are 0.
	/// </summary>
	Autodetection = Auto,
	Opaque,
	Blend,
	Additive
}

public struct PerspectiveData
{
	public float Min;
	public float Max;
	public UnityEngine.Matrix4x4 ViewMatrix;
	public UnityEngine.Vector2 ViewPosition;
}
