/*
 * Effect controller that also drives a decal. It takes a decal from its own object if none was
 * assigned and advances it to the end of each pre-simulation step. It reports done only when both
 * the decal and the child effects have finished.
 */
using Fentera.Decals;
using UnityEngine;

public class DecalEffectController : EffectController
{
    [SerializeField] private Decal m_decal;

    public override bool IsDone
    {
        get { return (m_decal == null || !EffectUtils.IsDecalAlive(m_decal)) && base.IsDone; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (m_decal == null)
        {
            m_decal = GetComponent<Decal>();
        }
    }

    public override void PreSimulate(float a_time, float a_dt, bool a_playing, bool a_jump)
    {
        base.PreSimulate(a_time, a_dt, a_playing, a_jump);

        if (m_decal != null)
        {
            m_decal.Simulate(a_time + a_dt);
        }
    }
}
