using System;

/// <summary>
/// Marks the base of a group of classes by the group's key; SubclassesPrebuild lists the members
/// of each group under that key.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class SubclassAttribute : Attribute
{
	public SubclassAttribute(string _Group)
	{
		Group = _Group;
	}

	public string Group { get; private set; }
}
