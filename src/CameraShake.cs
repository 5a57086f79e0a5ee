using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shakes the player camera while enabled: a random offset whose size falls off over the
/// duration, after which the shake disables itself.
/// </summary>
public class CameraShake : MonoBehaviour
{
    private static readonly List<CameraShake> s_activeShakes = new List<CameraShake>();

    [SerializeField] private float m_duration = 0.5f;
    [SerializeField] private float m_amplitude = 0.2f;
    [SerializeField] private AnimationCurve m_falloff = AnimationCurve.Linear(0f, 1f, 1f, 0f);

    private float m_elapsed;

    /// <summary>
    /// The sum of the offsets of every shake running now.
    /// </summary>
    public static Vector3 Offset
    {
        get
        {
            Vector3 offset = Vector3.zero;
            foreach (CameraShake shake in s_activeShakes)
            {
                offset += shake.m_amplitude * shake.m_falloff.Evaluate(shake.m_elapsed / shake.m_duration) * Random.insideUnitSphere;
            }
            return offset;
        }
    }

    private void OnEnable()
    {
        m_elapsed = 0f;
        s_activeShakes.Add(this);
    }

    private void OnDisable()
    {
        s_activeShakes.Remove(this);
    }

    private void Update()
    {
        m_elapsed += Time.deltaTime;
        if (m_elapsed >= m_duration)
        {
            enabled = false;
        }
    }
}
