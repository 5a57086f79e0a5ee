using UnityEngine;

/// <summary>
/// String library for the texts shared by every trait: the requirement and cooldown lines of
/// trait resources.
/// </summary>
[ExecuteInEditMode]
public class TraitStringLibrary : StringLibrary
{
    private static TraitStringLibrary m_instance;

    [SerializeField] private StringLink m_abilityRequirementString = new StringLink();
    [SerializeField] private StringLink m_bashRequirementString = new StringLink();
    [SerializeField] private StringLink m_cooldownString = new StringLink();

    public static TraitStringLibrary Instance { get { return m_instance; } }
    public StringLink AbilityRequirementString { get { return m_abilityRequirementString; } }
    public StringLink BashRequirementString { get { return m_bashRequirementString; } }
    public StringLink CooldownString { get { return m_cooldownString; } }

    /// <summary>
    /// ExecuteInEditMode makes Awake run in the editor as well, so Instance is set there too.
    /// </summary>
    public override void Awake()
    {
        // The last library to wake becomes Instance.
        m_instance = this;
        base.Awake();
    }

    protected override void OnDestroy()
    {
        // Instance is cleared only if it is still this one, so destroying an older copy leaves a
        // newer one in place.
        if (m_instance == this)
        {
            m_instance = null;
        }
        base.OnDestroy();
    }
}
