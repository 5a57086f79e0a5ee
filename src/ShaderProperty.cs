/*
 * Base for effects that act on a model's materials. Play, Stop and IsActive do nothing here and
 * are overridden by subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShaderProperty : MonoBehaviour
{
	public virtual bool IsActive { get { return false; } }
	public virtual void Play(Model a_model) { }

	/// <summary>
	/// Renderers are gathered group by group, then every material of each renderer is added. If two
	/// groups return the same renderer, its materials appear twice.
	/// </summary>
	public static List<Material> GetTargetMats(Model a_model, string[] a_multiNodes)
	{
		var renderers = new List<Renderer>();
		foreach(var multiNode in a_multiNodes)
		{
			renderers.AddRange(a_model.FindRendererGroupRenderers(multiNode));
		}

		var mats = new List<Material>();
		foreach(var renderer in renderers)
		{
			mats.AddRange(renderer.materials);
		}

		return mats;
	}

	public virtual void Stop() { }
}
