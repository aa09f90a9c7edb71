using System;

/// <summary>
/// Names a field or property that animation curves may drive; a curve's PropertyName is this name,
/// optionally followed by a component (".x", ".width", ".a", ...).
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class AnimationPropertyAttribute : Attribute
{
	public AnimationPropertyAttribute(string _Name)
	{
		Name = _Name;
	}

	public string Name { get; private set; }
}
