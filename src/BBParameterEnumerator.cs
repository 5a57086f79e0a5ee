using System;
using System.Collections.Generic;
using System.Reflection;
using NodeCanvas.Framework;

/// <summary>
/// Finds the BBParameters an object holds in its fields (also inside list and array fields). The
/// fields to look in are found once per type and kept until StaticReset.
/// </summary>
public static class BBParameterEnumerator
{
	private static Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

	public static IEnumerable<BBParameter> GetParameters(object a_target)
	{
		foreach (FieldInfo field in GetFields(a_target.GetType()))
		{
			object value = field.GetValue(a_target);
			BBParameter parameter = value as BBParameter;
			if (parameter != null)
			{
				yield return parameter;
				continue;
			}

			System.Collections.IEnumerable items = value as System.Collections.IEnumerable;
			if (items != null && !(value is string))
			{
				foreach (object item in items)
				{
					BBParameter itemParameter = item as BBParameter;
					if (itemParameter != null)
					{
						yield return itemParameter;
					}
				}
			}
		}
	}

	/// <summary>
	/// Forgets the fields found, for a fresh start of the game.
	/// </summary>
	public static void StaticReset()
	{
		s_fields.Clear();
	}

	static FieldInfo[] GetFields(Type a_type)
	{
		FieldInfo[] fields;
		if (!s_fields.TryGetValue(a_type, out fields))
		{
			List<FieldInfo> found = new List<FieldInfo>();
			for (Type type = a_type; type != null && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(BBParameter).IsAssignableFrom(field.FieldType) || typeof(System.Collections.IEnumerable).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(string))
					{
						found.Add(field);
					}
				}
			}
			fields = found.ToArray();
			s_fields.Add(a_type, fields);
		}
		return fields;
	}
}
