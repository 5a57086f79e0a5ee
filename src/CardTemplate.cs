using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pooled model that shows a card: its frame, its material and its template components (art,
/// title, icons, ...). Card.BuildCardTemplate takes one from the pool and Sets it to the card;
/// Free unbinds it and returns it to the pool.
/// </summary>
public class CardTemplate : MonoBehaviour
{
	/// <summary>
	/// The animations of the frame, played by their trigger name.
	/// </summary>
	public enum Animation
	{
		Jump
	}

	/// <summary>
	/// A template component to create under Parent.
	/// </summary>
	[Serializable]
	public class ComponentBinding
	{
		public CardTemplateComponent Prefab;

		public Transform Parent;
	}

	private const string k_wormholeFadeProperty = "_WormholeFade";

	[SerializeField]
	private Renderer m_cardRenderer;

	[SerializeField]
	private List<ComponentBinding> m_componentBindings = new List<ComponentBinding>();

	private List<CardTemplateComponent> m_components = new List<CardTemplateComponent>();

	private AnimatedProp m_animatedProp;

	private Card m_card;

	public AnimatedProp AnimatedProp
	{
		get
		{
			if (m_animatedProp == null)
			{
				m_animatedProp = GetComponent<AnimatedProp>();
			}
			return m_animatedProp;
		}
	}

	/// <summary>
	/// The card shown; null while the template is free.
	/// </summary>
	public Card Card
	{
		get
		{
			return m_card;
		}
	}

	public List<ComponentBinding> ComponentBindings
	{
		get
		{
			return m_componentBindings;
		}
	}

	public Material CardMaterial
	{
		get
		{
			return m_cardRenderer != null ? m_cardRenderer.sharedMaterial : null;
		}
		set
		{
			if (m_cardRenderer != null)
			{
				m_cardRenderer.sharedMaterial = value;
			}
		}
	}

	/// <summary>
	/// How far every card face has faded into the wormhole (0 to 1), for all card materials.
	/// </summary>
	public static void SetGlobalWormholeFade(float a_fade)
	{
		Shader.SetGlobalFloat(k_wormholeFadeProperty, a_fade);
	}

	private void Awake()
	{
		foreach (ComponentBinding binding in m_componentBindings)
		{
			m_components.Add(ObjectUtils.Instantiate<CardTemplateComponent>(binding.Prefab, binding.Parent, true));
		}
	}

	/// <summary>
	/// Binds the template to a card: every component shows it.
	/// </summary>
	public void Set(Card a_card)
	{
		m_card = a_card;
		for (int i = 0; i < m_components.Count; i++)
		{
			m_components[i].SetCard(a_card);
		}
	}

	/// <summary>
	/// Unbinds the template from the card and gives it back to the pool (a pooled model returns to
	/// its pool when it is deactivated).
	/// </summary>
	public void Free(Card a_card)
	{
		for (int i = 0; i < m_components.Count; i++)
		{
			m_components[i].Free(a_card);
		}
		m_card = null;
		gameObject.SetActive(false);
	}

	public void TriggerAnimation(Animation a_animation)
	{
		AnimatedProp.Animator.SetTrigger(a_animation.ToString());
	}
}
