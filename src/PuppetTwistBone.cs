/*
 * Makes a target transform follow the rotation of a ConfigurableJoint while keeping the rotational
 * offset the two had when Initiate ran; Map blends the target toward that joint-driven rotation by
 * a weight.
 */
using UnityEngine;

[System.Serializable]
public class PuppetTwistBone
{
    [SerializeField]
    private ConfigurableJoint m_joint;
    [SerializeField]
    private Transform m_target;

    private Transform m_jointTransform;
    /// <summary>
    /// Target rotation in the joint's frame at Initiate; multiplying the joint's current rotation
    /// by it restores the original offset.
    /// </summary>
    private Quaternion m_targetRotationRelative;

    public Transform Target { 
        get
        {
            return m_target;
        }
        set
        {
            m_target = value;
        } 
    }



    public ConfigurableJoint Joint { 
        get
        {
            return m_joint;
        }
        set
        {
            m_joint = value;
        } 
    }



    /// <summary>
    /// Must run before Map, which reads the cached joint transform; the offset is captured as it is
    /// at call time.
    /// </summary>
    public void Initiate()
    {
        m_jointTransform = m_joint.transform;
        m_targetRotationRelative = Quaternion.Inverse(m_jointTransform.rotation) * m_target.rotation;
    }

    /// <summary>
    /// A weight of 0 or below leaves the target untouched, and 1 or above snaps it. In between, it
    /// lerps from the target's current rotation, so a constant weight applied every frame converges
    /// gradually: at 0.5, about half the remaining difference is covered per call.
    /// </summary>
    public void Map(float a_weight)
    {
        float weightUsed = a_weight;

        if (weightUsed <= 0.0f)
        {
            return;
        }
        if (weightUsed >= 1.0f)
        {
            m_target.rotation = m_jointTransform.rotation * m_targetRotationRelative;
            return;
        }

        m_target.rotation = Quaternion.Lerp(m_target.rotation, m_jointTransform.rotation * m_targetRotationRelative, weightUsed);
    }

}
