/*
 * Animates one float shader property on the materials of a model's named renderer groups, mapping
 * the curve's 0..1 output onto the range m_value.x to m_value.y. Play stops any earlier run and
 * starts a coroutine that either runs once for m_duration and finishes on the curve's end value,
 * or repeats without end. IsActive reports whether that coroutine handle is held. Disabling,
 * destroying or Stop ends the coroutine, and Snap writes a single curve point without animating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShaderFloatTween : ShaderProperty
{
	[SerializeField]
	string m_variable;
	[SerializeField]
	Vector2 m_value;
	[SerializeField]
	float m_duration = 1f;
	[SerializeField]
	AnimationCurve m_curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	[SerializeField]
	bool m_loop;

	[SerializeField]
	string[] m_multiNodes;

	Coroutine m_process;

	public override bool IsActive { get { return !Obj.IsNull(m_process); } }

	public Vector2 Value
	{
		get { return m_value; }
		set { m_value = value; }
	}

	private void OnDestroy()
	{
		CleanUp();
	}

	private void OnDisable()
	{
		CleanUp();
	}

	private void CleanUp()
	{
		if(!Obj.IsNull(m_process))
		{
			StopCoroutine(m_process);
			m_process = null;
		}
	}

	public override void Play(Model a_model)
	{
		CleanUp();
		var mats = GetTargetMats(a_model, m_multiNodes);
		if(m_loop)
			m_process = StartCoroutine(ProcessLoop(mats));
		else
			m_process = StartCoroutine(Process(mats));
	}

	IEnumerator ProcessLoop(List<Material> a_mats)
	{
		var startTime = Time.time;
		var currentValue = 0f;
		while(true)
		{
			var deltaTime = (Time.time - startTime) / m_duration;
			// Example: with m_duration 2 and 5 seconds elapsed, deltaTime is 2.5 and the curve is
			// read at 0.5. With m_value (0, 10), a curve result of 0.5 gives 5.
			currentValue = m_curve.Evaluate(deltaTime % 1f) * (m_value.y - m_value.x) + m_value.x;
			foreach(var mat in a_mats)
				mat.SetFloat(m_variable, currentValue);

			yield return null;
		}
	}

	IEnumerator Process(List<Material> a_mats)
	{
		var startTime = Time.time;
		var currentValue = 0f;
		while(Time.time - startTime < m_duration)
		{
			var deltaTime = (Time.time - startTime) / m_duration;
			currentValue = m_curve.Evaluate(deltaTime) * (m_value.y - m_value.x) + m_value.x;
			foreach(var mat in a_mats)
				mat.SetFloat(m_variable, currentValue);

			yield return null;
		}

		// The last frame inside the loop may have stopped short of 1, so the end value is written
		// explicitly here.
		currentValue = m_curve.Evaluate(1f) * (m_value.y - m_value.x) + m_value.x;
		foreach(var mat in a_mats)
			mat.SetFloat(m_variable, currentValue);

		// Clearing the handle makes IsActive false once a one-shot run ends; a looping run never
		// reaches this line.
		m_process = null;
	}

	public override void Stop()
	{
		base.Stop();

		if(!Obj.IsNull(m_process))
		{
			StopCoroutine(m_process);
			m_process = null;
		}
	}

	/// <summary>
	/// a_time is a position on the curve, not seconds. Any running tween is stopped first so it
	/// cannot overwrite the snapped value on its next frame.
	/// </summary>
	public void Snap(Model a_model, float a_time)
	{
		CleanUp();
		var currentValue = m_curve.Evaluate(a_time) * (m_value.y - m_value.x) + m_value.x;
		var mats = GetTargetMats(a_model, m_multiNodes);
		foreach(var mat in mats)
			mat.SetFloat(m_variable, currentValue);
	}
}
