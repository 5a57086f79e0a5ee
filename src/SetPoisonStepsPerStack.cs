/*
 * Points the poison task at the player's PoisonStepsPerStack modifiable float. After each run, the
 * poison base class triggers a poison refresh.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

public class SetPoisonStepsPerStack : SetPoisonFloatTask
{

    public SetPoisonStepsPerStack() : base()
    {

    }

    protected override ModifiableFloat Value
    {
        get
        {
            return Player.Instance.PoisonStepsPerStack;
        }
    }

    protected override string Name
    {
        get
        {
            return "Poison Steps Per Stack";
        }
    }
}
