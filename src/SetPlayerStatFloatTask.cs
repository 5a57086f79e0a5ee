/*
 * Adds fortune-card text to the float stat task. The title and the type name come from the stat
 * when it implements IFortuneStat. The description comes from FortuneCard, using the task's
 * Operation and the value of valueB.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

public abstract class SetPlayerStatFloatTask : SetStatFloatTask, IFortuneTask
{
    protected SetPlayerStatFloatTask() : base()
    {

    }

    public IStringLibraryReader GetTitle(FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib)
    {
        // A stat without IFortuneStat leaves the title null.
        IFortuneStat fortuneStat = Stat as IFortuneStat;
        if (fortuneStat != null)
        {
            return fortuneStat.GetFortuneTitle(a_type, a_fortuneStringLib);
        }

        return null;
    }

    public IStringLibraryReader GetDescription()
    {
        return FortuneCard.GetOperationString(Operation, valueB.value);
    }

    public object[] GetDescriptionParams(StringLibrary a_stringLibrary)
    {
        // The type description passed here may be null when the stat lacks IFortuneStat.
        return FortuneCard.GetDescriptionParams(Operation, valueB.value, GetTypeDescription(), a_stringLibrary);
    }

    public IStringLibraryReader GetTypeDescription()
    {
        IFortuneStat fortuneStat = Stat as IFortuneStat;
        if (fortuneStat != null)
        {
            return fortuneStat.GetName();
        }

        return null;
    }
}
