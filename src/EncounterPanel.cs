using UnityEngine;

/// <summary>
/// The table's place for running encounters: an encounter is parented here while it runs, and the
/// panel's effects play for them.
/// </summary>
public class EncounterPanel : MonoBehaviour
{
    [SerializeField] private AnimatedProp m_animatedProp;

    public void AttachEncounter(Encounter a_encounter)
    {
        a_encounter.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Lets go of the encounter; whoever ran it destroys it.
    /// </summary>
    public void DetachEncounter(Encounter a_encounter)
    {
        if (a_encounter.transform.parent == transform)
            a_encounter.transform.SetParent(null, false);
    }

    public void TriggerEffect(string a_effect)
    {
        if (m_animatedProp != null)
            m_animatedProp.TriggerEffect(a_effect);
    }
}
