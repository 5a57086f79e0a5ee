using NodeCanvas.Framework;
using ParadoxNotion.Design;

public abstract class SetPoisonFloatTask : SetGenericModifiableFloatTask
{
    protected SetPoisonFloatTask() : base()
    {
    }

    protected override void OnExecute()
    {
        // The new value must be written first so the refresh below sees it.
        base.OnExecute();

        // Refresh the Player's poisoned status to account for the new poison value
        Player.Instance.TriggerPoisonRefresh();
    }
}
