/*
 * Whenever the object is enabled, it resets to unit scale and starts an endless elastic-punch
 * scale tween. The tween is destroyed when the object is disabled.
 */
using UnityEngine;

public class BounceAlert : MonoBehaviour {
	[SerializeField]
	private Vector3 m_scale = Vector3.one;
	[SerializeField]
	private float m_duration = 1f;
	
	private GoTween m_tween = null;
	
	private void OnEnable() {
		// Destroys any earlier tween first, so re-enabling never leaves two tweens fighting over
		// the scale.
		if (m_tween != null) {
			m_tween.destroy();
		}
		
		transform.localScale = Vector3.one;
		m_tween = Go.to(transform, m_duration, new GoTweenConfig().scale(m_scale).setEaseType(GoEaseType.ElasticPunch).setIterations(-1));
	}
	
	private void OnDisable() {
		if (m_tween != null) {
			m_tween.destroy();
		}
	}
}
