using Fentera.Decals;
using UnityEngine;

/// <summary>
/// Helpers for effects: finding a component's effect set, stopping a playing effect and telling
/// whether the parts of one are still running.
/// </summary>
public static class EffectUtils
{
	/// <summary>
	/// The effect set on a_component's object or below it, else the nearest one above it.
	/// </summary>
	public static EffectSet GetEffectSet<T>(T a_component) where T : Component
	{
		EffectSet effectSet = a_component.GetComponentInChildren<EffectSet>();
		if (effectSet == null)
		{
			effectSet = a_component.GetComponentInParent<EffectSet>();
		}
		return effectSet;
	}

	/// <summary>
	/// Lets a playing effect end: its particles stop emitting (those emitted live on), its camera
	/// shakes stop, and its controller is freed once everything has finished.
	/// </summary>
	public static void Stop(EffectController a_controller)
	{
		foreach (ParticleSystem particleSystem in a_controller.GetComponentsInChildren<ParticleSystem>())
		{
			particleSystem.Stop(false);
		}

		foreach (CameraShake cameraShake in a_controller.GetComponentsInChildren<CameraShake>())
		{
			cameraShake.enabled = false;
		}
	}

	/// <summary>
	/// True once a_controller and its child controllers are done and none of its particles are
	/// left.
	/// </summary>
	public static bool IsFinished(EffectController a_controller)
	{
		if (!a_controller.IsDone)
		{
			return false;
		}

		foreach (ParticleSystem particleSystem in a_controller.GetComponentsInChildren<ParticleSystem>())
		{
			if (particleSystem.particleCount > 0)
			{
				return false;
			}
		}
		return true;
	}

	public static bool IsCameraShakeAlive<T>(T a_cameraShake) where T : CameraShake
	{
		return a_cameraShake != null && a_cameraShake.isActiveAndEnabled;
	}

	public static bool IsDecalAlive(Decal a_decal)
	{
		return a_decal != null && a_decal.isActiveAndEnabled;
	}
}
