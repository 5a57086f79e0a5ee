using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

/// <summary>
/// Checks whether the player currently has an adventure card
/// </summary>
[Name("Adventure")]
public class ConditionTaskAdventure : ConditionTask
{
    ///----------------------------------------------------------------------------------------------

    protected override bool OnCheck()
    {
        // True only while the player's trials data holds an adventure card. Its contents are not
        // checked.
        AdventureCard card = Player.Instance.TrialsData.AdventureCard;
        return card != null;
    }
}
