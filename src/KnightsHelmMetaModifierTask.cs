/*
 * Shifts the defence stat offset of each equipped defence item by a blackboard amount. Apply mode
 * adds the amount and Revert mode subtracts it, so a Revert with the same amount undoes an Apply.
 * Equipped cards rejected by the helm condition's check against the ignore list are left alone.
 * The new offsets are queued as sequencable steps and run through Sequence, and the action ends
 * only when that sequence reports completion.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Bespoke")]
[Name("Knight's Helm MetaModifier")]
public class KnightsHelmMetaModifierTask : ActionTask
{
    public enum ModeType
    {
        Apply,
        Revert
    }

	[SerializeField]
	[HideInInspector]
	public ModeType m_mode;

	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_defenceOffset = new BBParameter<int>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<List<CardLink>>	m_ignore = new BBParameter<List<CardLink>>();

	protected override void OnExecute()
	{
		base.OnExecute();

		// If the owner system is not a stat mod source, null is passed as the source of each
		// change.
		IStatModSource statModSource = null;
		{
			IStatModSource owner = ownerSystem as IStatModSource;
			if (owner != null)
			{
				statModSource = owner.StatModSource;
			}
		}

		List<ISequencable> sequence = new List<ISequencable>();
		foreach (EquipmentCard equippedCard in Player.Instance.InventoryData.EquippedCards)
		{
			if (!ConditionTaskKnightsHelm.CheckCard(equippedCard, m_ignore))
			{
				continue;
			}

			DefenceEquipmentRef defenceEquipment = equippedCard.Equipment as DefenceEquipmentRef;
			if (defenceEquipment != null)
			{
				// Example: a current offset of 2 with an amount of 3 becomes 5 on Apply, and a
				// later Revert takes it back to 2.
				float newOffset = defenceEquipment.Stat.GetOffset();
				if (m_mode == ModeType.Apply)
				{
					newOffset += m_defenceOffset.value;
				}
				else if (m_mode == ModeType.Revert)
				{
					newOffset -= m_defenceOffset.value;
				}

				ModifiableFloatStat.SetOffsetSequencable setOffset = new ModifiableFloatStat.SetOffsetSequencable(defenceEquipment.Stat, newOffset, statModSource);
				sequence.Add(setOffset);
			}
		}

		Sequence.Begin(sequence, OnOffsetsApplied);
	}

	private void OnOffsetsApplied()
	{
		EndAction();
	}
}
