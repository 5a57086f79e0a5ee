/*
 * Sets the rarity of the spice agent, with the rarity taken from a literal or the blackboard.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Set the rarity.
/// </summary>
[Category("Spice")]
[Name("Set Rarity")]
public class SetSpiceRarityTask : BaseSpiceTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<CardRarity> m_rarity = new BBParameter<CardRarity>();

    protected override string info
    {
        get
        {
            return string.Format("Set {0} rarity to {1}", agentInfo, m_rarity);
        }
    }

    protected override void OnExecute()
    {
        // SpiceAgent comes from the base task. When it is null, nothing changes, but the action
        // still ends so the graph continues.
        var spice = SpiceAgent;
        if (spice != null)
        {
            spice.SetRarity(m_rarity.value);
        }
        EndAction();
    }
}
