using UnityEngine;
using NodeCanvas.Framework;

/// <summary>
/// A more generic activation configuration for an encounter card.
/// Also allows for the card to be discarded when the fight is complete.
/// This is useful if its a one time event or a timed encounter that goes away after.
/// It is separated into its own class, so that it can be used in conjunction with
/// CustomActivationConfig.
/// </summary>
public class EncounterCardActivationConfig : CardActivationConfig
{
    /// <summary>
    /// Before - Does nothing - only showContainer
    /// During - Does nothing - only showContainer
    /// OnComplete - Moves the encounter card to its designated discardContainer
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_discardOnComplete = new BBParameter<bool>();

    /// <summary>
    /// If the card should be discarded when it is complete.
    /// </summary>
    public bool DiscardOnComplete
    {
        get
        {
            // Reads the parameter's value on every access, so a value bound to a blackboard
            // variable is taken as it stands at that moment.
            return m_discardOnComplete.value;
        }
    }
}
