/*
 * Effect controller that plays its assigned ShaderProperty on the model when initialised. It is
 * not done while that property reports itself active, and it reports the Visual channel.
 */
using UnityEngine;

public class ShaderPropertyTweenController : EffectController
{
	[SerializeField]
	ShaderProperty m_propertyTween;

	public override bool IsDone { get { return (Obj.IsNull(m_propertyTween) || !m_propertyTween.IsActive) && base.IsDone; } }

	public override void Init(EffectInstance a_effectInstance, Effect.Attachment a_attachment, Model a_model, EffectContext? a_context)
	{
		base.Init(a_effectInstance, a_attachment, a_model, a_context);
		// Without a property, base setup still runs and IsDone depends only on base.IsDone.
		if(Obj.IsNull(m_propertyTween))
			return;

		m_propertyTween.Play(a_model);
	}

	public override EffectChannel Channel()
	{
		return EffectChannel.Visual;
	}

	public void Stop()
	{
		if(Obj.IsNull(m_propertyTween))
			return;

		m_propertyTween.Stop();
	}
}
