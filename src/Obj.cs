/// <summary>
/// Null tests that treat a destroyed engine object as null, whatever the static type.
/// </summary>
public static class Obj
{
	public static bool IsNull(object a_object)
	{
		UnityEngine.Object engineObject = a_object as UnityEngine.Object;
		if (!ReferenceEquals(engineObject, null))
		{
			return engineObject == null;
		}
		return a_object == null;
	}
}
