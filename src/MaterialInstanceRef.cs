using UnityEngine;

/// <summary>
/// Hands out its renderer's own material instance, so changes to it stay on this renderer.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class MaterialInstanceRef : MonoBehaviour
{
	private Material m_materialInstance;

	public Material MaterialInstance
	{
		get
		{
			if (m_materialInstance == null)
			{
				m_materialInstance = GetComponent<Renderer>().material;
			}
			return m_materialInstance;
		}
	}
}
