/// <summary>
/// Kinds of parameter an animation event can carry: object, string, int, float.
/// </summary>
public enum AnimationEventInfoParameterType
{
	Object,
	String,
	Int,
	Float
}
