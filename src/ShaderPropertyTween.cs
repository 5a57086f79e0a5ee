/*
 * Drives one float shader property on this object's Renderer through a MaterialPropertyBlock.
 * LerpToValue either sets the value at once or starts a coroutine that waits the delay, then
 * follows m_lerpCurve from the current value to the target. At the end the coroutine calls the
 * callback and disables the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ShaderPropertyTween : MonoBehaviour 
{
	[SerializeField]
	string m_shaderProperty;
	[SerializeField]
	float m_defaultValue;
	[SerializeField]
	AnimationCurve m_lerpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	
	MaterialPropertyBlock m_block;
	Renderer m_renderer;

	float m_startValue;
	float m_currentValue;
	Action m_callback;

	public float Value
	{
		get { return m_currentValue; }
		set
		{
			m_currentValue = value;

			// Every write pushes the whole block to the renderer immediately.
			m_block.SetFloat(m_shaderProperty, m_currentValue);
			m_renderer.SetPropertyBlock(m_block);
		}
	}

	void Awake()
	{
		m_renderer = GetComponent<Renderer>();
		m_block = new MaterialPropertyBlock();
		Value = m_defaultValue;
	}

	public void LerpToValue(float a_value, float a_time, float a_delay, Action a_callback = null)
	{
		enabled = true;
		m_callback = a_callback;
		// Only an exact zero total skips the coroutine. In that case the callback runs
		// synchronously, before LerpToValue returns.
		if(a_time + a_delay == 0f)
		{
			StopAllCoroutines();
			Value = a_value;
			enabled = false;
			if(! Obj.IsNull(m_callback))
				m_callback();
		}
		else
		{
			StopAllCoroutines();
			StartCoroutine(ProcessLerpToValue(a_value, a_time, a_delay));
		}
	}

	IEnumerator ProcessLerpToValue(float a_value, float a_time, float a_delay)
	{
		m_startValue = Value;
		var elapsedTime = 0f;

		while(elapsedTime < a_delay)
		{
			elapsedTime += Time.deltaTime;
			yield return null;
		}

		elapsedTime = 0f;
		var lerpValue = 0f;
		while(elapsedTime < a_time)
		{
			elapsedTime += Time.deltaTime;
			lerpValue = m_lerpCurve.Evaluate(elapsedTime / a_time);
			// The result is clamped to 0..1, so a target outside that range is never reached while
			// tweening.
			Value = Mathf.Clamp01(Mathf.Lerp(m_startValue, a_value, lerpValue));
			yield return null;
		}
		// With a delay but a_time of zero the loop never runs, so the target is set here instead.
		if(a_time <= 0f)
			Value = a_value;

		if(! Obj.IsNull(m_callback))
			m_callback();
		enabled = false;
	}

	[ContextMenu("Test Show")]
	void TestShow()
	{
		LerpToValue(1f, 2f, 0f);
	}

	[ContextMenu("Test Hide")]
	void TestHide()
	{
		LerpToValue(0f, 2f, 0f);
	}
}
