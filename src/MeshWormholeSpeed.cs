using UnityEngine;

/// <summary>
/// Scrolls the wormhole mesh's texture along the tunnel, toward the viewer or away from it.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class MeshWormholeSpeed : MonoBehaviour
{
	[SerializeField] private string m_textureProperty = "_MainTex";
	[SerializeField] private Vector2 m_scrollSpeed = new Vector2(0f, 1f);

	private Material m_material;
	private float m_direction = 1f;

	/// <summary>
	/// In scrolls toward the viewer, Out away.
	/// </summary>
	public void SetDirection(MeshWormhole.Direction a_direction)
	{
		m_direction = a_direction == MeshWormhole.Direction.In ? 1f : -1f;
	}

	private void Awake()
	{
		m_material = GetComponent<Renderer>().material;
	}

	private void Update()
	{
		Vector2 offset = m_material.GetTextureOffset(m_textureProperty);
		m_material.SetTextureOffset(m_textureProperty, offset + m_scrollSpeed * (m_direction * Time.deltaTime));
	}
}
