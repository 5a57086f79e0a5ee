/*
 * Keeps m_transform at the point on a path nearest to the audio listener, so a sound follows the
 * listener along a line of points. The spline is built once in Awake from the positions of the
 * assigned path transforms. After that, LateUpdate projects the listener position onto it. The
 * component also runs in edit mode and draws the path points and curve as gizmos.
 */
using UnityEngine;
using System.Collections.Generic;
using Fentera.Cameras;

[ExecuteInEditMode]
public class SoundPath : MonoBehaviour
{
    [SerializeField] private Transform m_transform;

    [SerializeField] private Transform[] m_pathTransforms;

    private Spline m_spline = new Spline();
    
    /// <summary>
    /// Yields positions in array order, skipping null transforms; the sequence is empty when the
    /// array is null.
    /// </summary>
    private IEnumerable<Vector3> PathPositions
    {
        get
        {
            if (m_pathTransforms != null)
            {
                for (int i = 0; i < m_pathTransforms.Length; ++i)
                {
                    Transform transform = m_pathTransforms[i];
                    if (transform != null)
                    {
                        yield return transform.position;
                    }
                }
            }
        }
    }

    private void Awake()
    {
        // Built only once, so path points moved later do not reshape the curve.
        m_spline.Build(PathPositions);
    }

    private void LateUpdate()
    {
        if (m_transform != null && m_spline.IsValid && PlayerCamera.Instance != null)
        {
            // Uses the listener's position rather than the camera's.
            Vector3 position = PlayerCamera.Instance.Listener.transform.position;
            m_transform.transform.position = m_spline.GetClosestPointOnCurve(position);
        }
    }
    
    private void OnDrawGizmos()
    {
        Gizmos.matrix = Matrix4x4.identity;

        Gizmos.color = Color.yellow;
        foreach (Vector3 position in PathPositions)
        {
            Gizmos.DrawWireSphere(position, 0.2f);
        }

        if (m_spline.IsValid)
        {
            Gizmos.color = Color.white;

            float startTime = 0.0f;

            // Draws the curve as about 100 short lines between evenly spaced parameter values.
            for (float t = 0.01f; t <= 1.0f; t += 0.01f)
            {
                Vector3 startPosition = m_spline.GetPointAtTime(startTime);
                Vector3 endPosition = m_spline.GetPointAtTime(t);

                Gizmos.DrawLine(startPosition, endPosition);
                startTime = t;
            }
        }
    }
}
