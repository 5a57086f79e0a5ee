using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What shader effects work on: the shaders they may change and, per renderer, the materials
/// that use each of those shaders.
/// </summary>
public interface IShaderEffectOwner
{
	List<Shader> TargetShaders { get; }

	List<ShaderEffect.RendererInfo> TargetRenderers { get; }
}
