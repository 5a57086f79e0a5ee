/*
 * Compares the category of the player's inventory armour prefab with the configured category; the
 * possibility check repeats that comparison, and the info text names the category.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Armour Category")]
public class ConditionTaskArmour : ConditionTask
{
    [SerializeField, HideInInspector]
    public ArmourCategory m_armourCategory;

    protected override bool OnCheck()
    {
        return Player.Instance.InventoryData.Armour.Prefab.Category == m_armourCategory;
    }

    protected override bool OnCheckPossibility()
    {
        return OnCheck();
    }

    protected override string info
    {
        get { return "Player has " + m_armourCategory + " armour"; }
    }
}
