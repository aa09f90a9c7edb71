/*
 * Loads a preview resource named from the lowercased slots type and the narrow or regular variant,
 * clones it under the optional group and binds it to a target node.
 */
using UnityEngine;

public class UISlotsPreview : UIPerspectiveNode
{
	public static UISlotsPreview Create(UINode _Group, SlotsType _SlotsType, bool _Narrow, UINode _Target)
	{
		string name = string.Format("Previews/{0}_{1}_preview", _SlotsType.ToString().ToLowerInvariant(), _Narrow ? "narrow" : "regular");

		UISlotsPreview result = ResourceManager.Load<UISlotsPreview>(name);

		// A missing resource returns null.
		if(ExtensionUINode.IsNULL(result))
		{
			return null;
		}

		Transform group = _Group.IsNotNULL() ? _Group.transform : null;

		UISlotsPreview clone = Object.Instantiate<UISlotsPreview>(result, group);

		if(_Group.IsNotNULL())
		{
			_Group.LinkChild(clone);
		}

		clone.Create(_Target);

		return clone;
	}

	UINode m_Target;

	public UINode Target
	{
		set
		{
			// Renderers are re-initialized only when the target changes.
			if(m_Target.IsNotEqual(value))
			{
				InitializeRenderers(m_Target = value);
			}
		}
	}

	void Create(UINode _Target)
	{
		Target = _Target;
	}
}
