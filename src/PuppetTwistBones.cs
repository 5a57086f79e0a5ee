/*
 * Drives an array of PuppetTwistBone entries from the PuppetMaster on the same object. Each bone
 * is initiated in Awake, and in LateUpdate each one is mapped by the puppet's mapping weight times
 * its mapping blend.
 */
using UnityEngine;
using RootMotion.Dynamics;

public class PuppetTwistBones : MonoBehaviour
{
    [SerializeField]
    private PuppetTwistBone[] m_bones;

    private PuppetMaster m_puppetMaster;
    /// <summary>
    /// Set only after every bone has been initiated; if a bone's Initiate throws during Awake the
    /// flag stays false, and Start retries all of them.
    /// </summary>
    private bool m_initiated;

    public PuppetTwistBone[] Bones { 
        get
        {
            return m_bones;
        }
    }

    private void Awake()
    {
        m_puppetMaster = GetComponent<PuppetMaster>();

        Initiate();
    }

    private void Start()
    {
        if (!m_initiated)
        {
            Initiate();
        }
    }

    private void LateUpdate()
    {
        // Example: mappingWeight 1 and mappingBlend 0.5 give 0.5 for every bone this frame, and a
        // product of 0 leaves all targets unchanged.
        float targetMappingWeight = m_puppetMaster.mappingWeight * m_puppetMaster.mappingBlend;

        for (int i = 0; i < m_bones.Length; i++)
        {
            PuppetTwistBone twistBone = m_bones[i];
            twistBone.Map(targetMappingWeight);
        }
    }

    private void Initiate()
    {
        m_initiated = false;

        for (int i = 0; i < m_bones.Length; i++)
        {
            PuppetTwistBone twistBone = m_bones[i];
            twistBone.Initiate();
        }

        m_initiated = true;
    }
}
