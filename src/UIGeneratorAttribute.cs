using System;

/// <summary>
/// Names the layout source a node class was generated from (a path under the UI sources).
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class UIGeneratorAttribute : Attribute
{
	public UIGeneratorAttribute(string _Path)
	{
		Path = _Path;
	}

	public string Path { get; private set; }
}
