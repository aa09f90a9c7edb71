using UnityEngine;

/// <summary>
/// Base of the table's chip animator: the height of the betting cloth that every chip stack of
/// the table stands on, and the label colours of own and opponents' chips.
/// </summary>
public abstract class ChipAnimatorBase : MonoBehaviour
{
	/// <summary>
	/// Rich-text colours of the chip value labels.
	/// </summary>
	public const string OWN_CHIPS_LABEL_COLOR = "#ffffff";
	public const string OPP_CHIPS_LABEL_COLOR = "#ffd24d";

	private static float s_BaseY;

	/// <summary>
	/// The animator object is placed on the cloth in the table scene, so its height is the base
	/// of the stacks; it holds until another table's animator is enabled.
	/// </summary>
	protected virtual void OnEnable()
	{
		s_BaseY = transform.position.y;
	}

	public static float GetBaseY()
	{
		return s_BaseY;
	}
}
