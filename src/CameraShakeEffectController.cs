using UnityEngine;

/// <summary>
/// Effect that shakes the main camera, or whatever camera the EffectManager was told to shake.
/// </summary>
public class CameraShakeEffectController : EffectController
{
    [SerializeField]
    private CameraShake m_cameraShake;

    public override bool IsDone
    {
        get
        {
            // ReferenceEquals tests only for an unassigned field, bypassing Unity's
            // destroyed-object equality. Liveness is left to EffectUtils.
            return (object.ReferenceEquals(m_cameraShake, null) || !EffectUtils.IsCameraShakeAlive<CameraShake>(m_cameraShake)) && base.IsDone;
        }
    }

    public override EffectChannel Channel()
    {
        return EffectController.EffectChannel.Visual;
    }
}
