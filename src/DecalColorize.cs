/*
 * Shows a renderer's material at its original colour for a hold duration, then fades its alpha
 * linearly to zero over a fade time. The coroutine started on enable follows this timeline in real
 * time and sets IsVisible while it runs. Simulate applies the same timeline at an explicit time.
 * Both paths capture the material's original colour once, on first use, and scale alpha from that
 * stored value.
 */
using System.Collections;
using UnityEngine;
using System;

public class DecalColorize : Decal
{
    public enum Orientation
    {
        Default,
        WorldUp
    }

    [SerializeField] private Renderer m_renderer = default(Renderer);
    [SerializeField] private Orientation m_orientation = default(Orientation);
    [SerializeField] private float m_duration = 2f; // How long the prelight is visible for
    [SerializeField] private float m_fadeTime = 1f; // How long the prelight takes to fade out

    private Coroutine m_blend;
    private bool m_isVisible;
    private bool m_hasOriginalColor;
    private Color m_originalColor;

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
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                break;
            default:
                throw new NotSupportedException();
        }

        if (m_blend != null)
        {
            // Stops a blend still running from an earlier enable, so two coroutines never write
            // the colour at once.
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
        float alpha = 1f;
        // Example with duration 2 and fade 1: time 2.5 is 0.5 into the fade and gives alpha 0.5,
        // while time 3 or later gives 0; up to time 2, alpha stays 1.
        if(a_time > m_duration)
        {
            a_time -= m_duration;
            alpha = Mathf.Clamp01(1 - a_time / m_fadeTime);
        }

        Material mat = m_renderer.material;
        if (!m_hasOriginalColor)
        {
            // Only the first read is kept, so later calls scale from the unfaded alpha rather than
            // from one that is already faded.
            m_originalColor = mat.color;
            m_hasOriginalColor = true;
        }
        Color color = mat.color;
        // Keeps the current RGB values and replaces only alpha.
        mat.color = new Color(color.r, color.g, color.b, m_originalColor.a * alpha);
    }

    private IEnumerator DoBlend()
    {
        Material material = m_renderer.material;
        if (!m_hasOriginalColor)
        {
            m_originalColor = material.color;
            m_hasOriginalColor = true;
        }
        Color originalColor = m_originalColor;
        // Restores the full original colour, so a decal re-enabled after a fade starts out visible
        // again.
        material.color = originalColor;
        m_isVisible = true;
        float startTime = Time.time;
        while(Time.time - startTime < m_duration)
        {
            yield return null;
        }

        float remaining = 1;
        startTime = Time.time;
        while(Time.time - startTime < m_fadeTime)
        {
            remaining = 1 - (Time.time - startTime) / m_fadeTime;
            material.color = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a * remaining);
            yield return null;
        }

        // Pins alpha to exactly zero, because the last loop iteration stops short of the end of
        // the fade.
        material.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0);
        m_isVisible = false;
    }
}
