using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ends effects that nothing else ends: effect instances once they may be removed (their minimum
/// duration over and, with a stop event, every start stopped), and effect controllers once they
/// have finished playing, which frees them for their pool.
/// </summary>
public class EffectManager : MonoBehaviour
{
	private static EffectManager m_instance;
	public static EffectManager Instance { get { return m_instance; } }

	private List<EffectInstance> m_instances = new List<EffectInstance>();
	private List<EffectController> m_controllers = new List<EffectController>();

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	public void Add(EffectInstance a_instance)
	{
		m_instances.Add(a_instance);
	}

	public void Remove(EffectInstance a_instance)
	{
		m_instances.Remove(a_instance);
	}

	public void Add(EffectController a_controller)
	{
		if (!m_controllers.Contains(a_controller))
		{
			m_controllers.Add(a_controller);
		}
	}

	public void Remove(EffectController a_controller)
	{
		m_controllers.Remove(a_controller);
	}

	void Update()
	{
		for (int i = m_instances.Count - 1; i >= 0; i--)
		{
			EffectInstance instance = m_instances[i];
			if (instance.CanRemove)
			{
				m_instances.RemoveAt(i);
				instance.RemoveAll(instance.SourceEffect.ForceDestroyOnRemove);
				instance.Model.Remove(instance);
			}
		}

		List<EffectController> controllers = new List<EffectController>(m_controllers);
		for (int i = 0; i < controllers.Count; i++)
		{
			EffectController controller = controllers[i];
			if (controller == null)
			{
				m_controllers.Remove(controller);
			}
			else if (EffectUtils.IsFinished(controller))
			{
				controller.gameObject.SetActive(false);
			}
		}
	}
}
