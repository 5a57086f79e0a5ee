using System.Collections;
using UnityEngine;

/// <summary>
/// Slides a texture of its renderer's material between a hidden and a shown offset.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class UVOffsetTween : MonoBehaviour
{
	[SerializeField] private string m_textureProperty = "_MainTex";
	[SerializeField] private Vector2 m_shownOffset = Vector2.zero;
	[SerializeField] private Vector2 m_hiddenOffset = new Vector2(0f, 1f);
	[SerializeField] private float m_duration = 1f;
	[SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	private Material m_material;

	private Material Material
	{
		get
		{
			if (m_material == null)
			{
				m_material = GetComponent<Renderer>().material;
			}
			return m_material;
		}
	}

	public void Show()
	{
		StopAllCoroutines();
		StartCoroutine(SlideTo(m_shownOffset));
	}

	/// <summary>
	/// Puts the texture at its hidden offset at once.
	/// </summary>
	public void SnapHide()
	{
		StopAllCoroutines();
		Material.SetTextureOffset(m_textureProperty, m_hiddenOffset);
	}

	private IEnumerator SlideTo(Vector2 a_offset)
	{
		Vector2 start = Material.GetTextureOffset(m_textureProperty);
		float time = 0f;
		while (time < m_duration)
		{
			Material.SetTextureOffset(m_textureProperty, Vector2.Lerp(start, a_offset, m_curve.Evaluate(time / m_duration)));
			time += Time.deltaTime;
			yield return null;
		}
		Material.SetTextureOffset(m_textureProperty, a_offset);
	}
}
