/*
 * Points the poison task at the player's PoisonDamagePercent modifiable float. After each run, the
 * poison base class triggers a poison refresh.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

public class SetPoisonDamagePercent : SetPoisonFloatTask
{

    public SetPoisonDamagePercent() : base()
    {

    }

    protected override ModifiableFloat Value
    {
        get
        {
            return Player.Instance.PoisonDamagePercent;
        }
    }

    protected override string Name
    {
        get
        {
            return "Poison Damage Percent";
        }
    }
}
