using System;

using UnityEngine;

/// <summary>
/// A serialized reference to bundled content, in the "bundle:asset" form that AssetBundleManager
/// takes. It converts to that string.
/// </summary>
[Serializable]
public class ContentReference
{
	[SerializeField]
	private string m_reference;

	public static implicit operator string( ContentReference a_reference )
	{
		return a_reference.m_reference;
	}
}
