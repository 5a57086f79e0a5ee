/*
 * Drives shader float properties on a decal's material over time, in one of two ways. A coroutine
 * started on enable runs every curve from the enable time until all have finished. Simulate
 * instead evaluates every curve at an explicit time measured from zero. Each curve divides elapsed
 * time by its own duration, passes the result through an animation curve and rescales it into a
 * min/max range. IsVisible is true only while the coroutine still has unfinished curves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Fentera.Decals;

public class DecalBlended : Decal
{
    [Serializable]
    public class ShaderFloatCurve
    {
        [SerializeField] private string m_shaderFloat;
        [SerializeField] private float m_time = 2;
        [SerializeField] private Vector2 m_scale = new Vector2(0, 1);
        [SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        public bool Update(Material a_material, float a_startTime, float a_timeNow)
        {
            // Clamped to 0..1, so t stays 0 before the start and 1 after m_time has elapsed; with
            // m_time 2 and 1 second elapsed, t is 0.5.
            float t = Mathf.Clamp01((a_timeNow - a_startTime) / m_time);
            // Maps the curve value from 0..1 into m_scale.x..m_scale.y; a curve value of 0.5 with
            // scale (2, 4) writes 3.
            a_material.SetFloat(m_shaderFloat, m_curve.Evaluate(t) * (m_scale.y - m_scale.x) + m_scale.x);
            // True once the full duration has passed, which DoBlend uses to drop this curve.
            return t >= 1;
        }
    }

    public enum Orientation
    {
        Default,
        WorldUp
    }

    [SerializeField] private Fentera.Decals.Decal m_decal;
    [SerializeField] private Orientation m_orientation = default(Orientation);
    [SerializeField] private ShaderFloatCurve[] m_curves = default(ShaderFloatCurve[]);

    private bool m_isVisible;
    private List<ShaderFloatCurve> m_activeCurves;
    private Material m_material;
    private Coroutine m_blend;

    public override bool IsVisible
    {
        get { return m_isVisible; }
    }

    private void OnEnable()
    {
        switch (m_orientation)
        {
            case Orientation.Default:
                break;
            case Orientation.WorldUp:
                // Keeps only yaw, so the decal lies level with world up whatever its spawn
                // rotation was.
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                break;
            default:
                throw new NotSupportedException();
        }

        if(m_material == null)
        {
            // The decal's material is fetched once and reused across later enables and Simulate
            // calls.
            m_material = m_decal.Material;
        }

        if(m_blend != null)
        {
            StopCoroutine(m_blend);
        }

        m_blend = StartCoroutine(DoBlend());
    }

    private void OnDisable()
    {
        m_blend = null;
    }

    public override void Simulate(float a_time)
    {
        if(m_material == null)
        {
            // A decal simulated before it was ever enabled reuses OnEnable for orientation and
            // material setup. The coroutine that OnEnable starts is stopped at once, so that only
            // the explicit time drives the curves.
            OnEnable();
            if(m_blend != null)
            {
                StopCoroutine(m_blend);
                m_blend = null;
            }
        }

        for(int i = 0; i < m_curves.Length; ++i)
        {
            m_curves[i].Update(m_material, 0, a_time);
        }
    }

    private IEnumerator DoBlend()
    {
        m_isVisible = true;
        float startTime = Time.time;

        m_activeCurves = m_curves.ToList();
        while(m_activeCurves.Count > 0)
        {
            float timeNow = Time.time;

            for(int i = 0; i < m_activeCurves.Count; ++i)
            {
                if(m_activeCurves[i].Update(m_material, startTime, timeNow))
                {
                    // Stepping i back after RemoveAt keeps the curve that shifted into this slot
                    // from being skipped.
                    m_activeCurves.RemoveAt(i);
                    --i;
                }
            }

            // Waits one frame so each curve advances once per frame.
            yield return null;
        }

        m_isVisible = false;
    }
}
