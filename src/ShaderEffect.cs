using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A float property of the owner's targeted materials that steps by an amount for each increase
/// applied, easing to its new value at a set speed.
/// </summary>
[Serializable]
public class ShaderEffect
{
	/// <summary>
	/// A renderer and, for each target shader of the owner (by index), its materials that use it.
	/// </summary>
	public class RendererInfo
	{
		private readonly Renderer m_renderer;
		private readonly List<Material>[] m_targetedMaterialsByShader;

		public RendererInfo(Renderer a_renderer, int a_shaderCount)
		{
			m_renderer = a_renderer;
			m_targetedMaterialsByShader = new List<Material>[a_shaderCount];
			for (int i = 0; i < a_shaderCount; i++)
			{
				m_targetedMaterialsByShader[i] = new List<Material>();
			}
		}

		public Renderer Renderer
		{
			get { return m_renderer; }
		}

		public List<Material>[] TargetedMaterialsByShader
		{
			get { return m_targetedMaterialsByShader; }
		}
	}

	[SerializeField] private Shader m_shader;
	[SerializeField] private string m_property;
	[SerializeField] private float m_startValue;
	[SerializeField] private float m_increasePerStep = 1f;
	[SerializeField] private float m_minValue;
	[SerializeField] private float m_maxValue = 1f;
	[SerializeField] private float m_transitionSpeed = 1f;

	private IShaderEffectOwner m_owner;
	private float m_currentValue;
	private float m_targetValue;

	public IShaderEffectOwner Owner
	{
		set { m_owner = value; }
	}

	/// <summary>
	/// Starts the property at its start value.
	/// </summary>
	public void Init()
	{
		m_currentValue = m_targetValue = Mathf.Clamp(m_startValue, m_minValue, m_maxValue);
		Apply();
	}

	/// <summary>
	/// Moves the value to reach by a_delta steps, within the effect's range.
	/// </summary>
	public void ApplyIncreaseDelta(int a_delta)
	{
		m_targetValue = Mathf.Clamp(m_targetValue + a_delta * m_increasePerStep, m_minValue, m_maxValue);
	}

	/// <summary>
	/// Eases the property toward the value to reach.
	/// </summary>
	public void UpdateShaderValueTransition(float a_deltaTime)
	{
		if (Mathf.Approximately(m_currentValue, m_targetValue))
		{
			return;
		}
		m_currentValue = Mathf.MoveTowards(m_currentValue, m_targetValue, m_transitionSpeed * a_deltaTime);
		Apply();
	}

	private void Apply()
	{
		int shaderIndex = m_owner.TargetShaders.IndexOf(m_shader);
		if (shaderIndex < 0)
		{
			return;
		}

		foreach (RendererInfo rendererInfo in m_owner.TargetRenderers)
		{
			foreach (Material material in rendererInfo.TargetedMaterialsByShader[shaderIndex])
			{
				material.SetFloat(m_property, m_currentValue);
			}
		}
	}
}
