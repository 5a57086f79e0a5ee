using UnityEngine;

/// <summary>
/// While enabled, runs a colour property of its renderer through a gradient over AnimationTime
/// seconds, starting again each time it is enabled.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class RendererColorAnimator : MonoBehaviour
{
	[SerializeField] private string m_colourProperty = "_TintColor";
	[SerializeField] private Gradient m_gradient = new Gradient();
	[SerializeField] private float m_animationTime = 1f;

	private MaterialPropertyBlock m_block;
	private float m_time;

	/// <summary>
	/// How long one run through the gradient takes.
	/// </summary>
	public float AnimationTime
	{
		get { return m_animationTime; }
	}

	public void SetGradient(string a_colourProperty, Gradient a_gradient)
	{
		m_colourProperty = a_colourProperty;
		m_gradient = a_gradient;
	}

	private void OnEnable()
	{
		m_time = 0f;
		Apply();
	}

	private void Update()
	{
		m_time += Time.deltaTime;
		Apply();
	}

	private void Apply()
	{
		if (m_block == null)
		{
			m_block = new MaterialPropertyBlock();
		}

		float t = m_animationTime > 0f ? Mathf.Clamp01(m_time / m_animationTime) : 1f;
		m_block.SetColor(m_colourProperty, m_gradient.Evaluate(t));
		GetComponent<Renderer>().SetPropertyBlock(m_block);
	}
}
