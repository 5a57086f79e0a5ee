/*
 * A simple spawner that also exposes an inspector-assigned thrall transform for other code to
 * read.
 */
using UnityEngine;

public class AISpawnerShadowElderBoss : AISpawnerSimple
{
    [SerializeField]
    private Transform m_thrallTransform;

    public Transform ThrallTransform
    {
        get { return m_thrallTransform; }
    }
}
