/*
 * Points the poison task at the player's PoisonFoodHealingModifier modifiable float. After each
 * run, the poison base class triggers a poison refresh.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

public class SetPoisonFoodHealingModifier : SetPoisonFloatTask
{

    public SetPoisonFoodHealingModifier() : base()
    {

    }

    protected override ModifiableFloat Value
    {
        get
        {
            return Player.Instance.PoisonFoodHealingModifier;
        }
    }

    protected override string Name
    {
        get
        {
            return "Poison Food Healing Modifier";
        }
    }
}
