/*
 * Effect controller that plays its tween when enabled and reports itself finished only after the
 * tween stops or is absent and the base controller is finished too.
 */
using UnityEngine;

public class TweenController : EffectController
{
	[SerializeField]
	private TweenEffect m_tween;

	public override bool IsDone
	{
		get
		{
			return (m_tween == null || !m_tween.IsActive) && base.IsDone;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_tween.Play();
	}

	public override EffectController.EffectChannel Channel()
	{
		return EffectController.EffectChannel.Visual;
	}
}
