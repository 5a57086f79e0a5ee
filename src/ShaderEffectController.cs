/*
 * Collects every Renderer on this object and its children at Awake. For each renderer it records
 * which of its materials use each targetable shader, then makes itself the owner of every
 * ShaderEffect and initialises it. Each frame it advances every effect's transition by the frame
 * time, and it forwards increase deltas to all effects. Effects read the shared renderer data
 * through TargetShaders and TargetRenderers.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShaderEffectController : MonoBehaviour, IShaderEffectOwner
{
	[SerializeField]
	List<Shader> m_targetableShaders = new List<Shader>();
	[SerializeField]
	List<ShaderEffect> m_shaderEffects = new List<ShaderEffect>();

	List<ShaderEffect.RendererInfo> m_rendererInfo = new List<ShaderEffect.RendererInfo>();

	private void Awake()
	{
		var madeRenderers = GetComponents<Renderer>();
		foreach(var madeRenderer in madeRenderers)
		{
			// The shader count is passed here because the loop below indexes
			// TargetedMaterialsByShader with the same index i it uses for m_targetableShaders.
			m_rendererInfo.Add(new ShaderEffect.RendererInfo(madeRenderer, m_targetableShaders.Count));
		}

		// find and cache all of the renderers in our children
		foreach(var renderer in ObjectUtils.GetChildrenRecursive<Renderer>(transform))
		{
			m_rendererInfo.Add(new ShaderEffect.RendererInfo(renderer, m_targetableShaders.Count));
		}

		// cache all of the materials for each renderer using one of the targetable shaders
		foreach(var rendererInfo in m_rendererInfo)
		{
			foreach(var mat in rendererInfo.Renderer.materials)
			{
				for(int i = 0; i < m_targetableShaders.Count; ++i)
				{
					// Shaders are matched by reference. A material can land in more than one list
					// only if the same shader appears more than once in m_targetableShaders.
					if(object.ReferenceEquals(mat.shader, m_targetableShaders[i]))
					{
						rendererInfo.TargetedMaterialsByShader[i].Add(mat);
					}
				}
			}
		}
		
		// Effects are initialised only after the renderer cache is complete, so Init can already
		// read TargetRenderers.
		foreach(var shaderEffect in m_shaderEffects)
		{
			shaderEffect.Owner = this;
			shaderEffect.Init();
		}
	}


	private void Update()
	{
		foreach(var effect in m_shaderEffects)
		{
			effect.UpdateShaderValueTransition(Time.deltaTime);
		}
	}

	public void ApplyIncreaseDelta(int a_delta)
	{
		foreach(var effect in m_shaderEffects)
		{
			effect.ApplyIncreaseDelta(a_delta);
		}
	}

	public List<Shader> TargetShaders { get { return m_targetableShaders; } }
	public List<ShaderEffect.RendererInfo> TargetRenderers { get { return m_rendererInfo; } }
}
