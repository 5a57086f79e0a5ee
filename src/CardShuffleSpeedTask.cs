/*
 * Adds the blackboard amount to the current dungeon's chance shuffle speed offset, then ends the
 * action as a success.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Card Shuffle Speed Offset"), Category("Chance Cards")]
public class CardShuffleSpeedTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<float> m_amount = 1.0f;

    protected override void OnExecute()
    {
        base.OnExecute();
        // The offset accumulates, so two runs with an amount of 1.0 raise it by 2.0.
        Challenge.Instance.Dungeon.ChanceShuffleSpeedOffset += m_amount;
        EndAction(true);
    }
    protected override string info => "Offset Shuffle Speed " + m_amount;

}
