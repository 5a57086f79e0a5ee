using UnityEngine;

public static class ModelUtils
{
	/// <summary>
	/// The model of the component's object, else the first one under it, else the one it sits in.
	/// </summary>
	public static Model GetModel<T>(T a_component) where T : Component
	{
		if (a_component == null)
		{
			return null;
		}

		Model model = a_component.GetComponent<Model>();
		if (model == null)
		{
			model = a_component.GetComponentInChildren<Model>();
		}
		if (model == null)
		{
			model = a_component.GetComponentInParent<Model>();
		}
		return model;
	}
}
