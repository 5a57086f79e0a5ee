/*
 * Copies the card's rarity into a required blackboard variable and ends at once; any card type is
 * accepted.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutCardRarityInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<CardRarity> m_value = new BBParameter<CardRarity>();

    protected override void OnExecute()
    {
        m_value.value = Card.Rarity;

        EndAction();
    }
}
