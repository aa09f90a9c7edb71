using System;

/// <summary>
/// Marks the static Deserialize(UITreeLoader, UINode, Dictionary&lt;string, object&gt;) of a node type,
/// the method a tree loader calls to build that type from JSON.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
public class FactoryMethodAttribute : Attribute
{
}
