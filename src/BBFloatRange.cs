using System;
using NodeCanvas.Framework;

/// <summary>
/// A range of floats whose ends may come from the blackboard; Value picks a number in it at
/// random each time it is read.
/// </summary>
[Serializable]
public class BBFloatRange
{
	public BBParameter<float> Min = new BBParameter<float>();
	public BBParameter<float> Max = new BBParameter<float>();

	public BBFloatRange(float a_min, float a_max)
	{
		Min.value = a_min;
		Max.value = a_max;
	}

	public float Value
	{
		get { return UnityEngine.Random.Range(Min.value, Max.value); }
	}
}
