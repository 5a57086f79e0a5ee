/*
 * Reports true only when shards are enabled, the linked card resolves, and the shard manager
 * allows giving that card's shard to the current profile.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Can Win Shard")]
public class ConditionCanWinShard : ConditionTask<CardLink>
{    
    protected override string info
    {
        get
        {
            string text = "Can the player win " + agentInfo + " shard";
            return text;
        }
    }

    protected override bool OnCheck()
    {
        if(!ShardManager.DISABLE_SHARDS)
        {
            var card = agentObject.Resolve();
            if(card != null)
            {
                return ShardManager.CanGiveShard(card, ProfileManager.Instance.Profile);
            }
        }

        return false;
    }

    /// <summary>
    /// Planning sees the same result as the real check.
    /// </summary>
    protected override bool OnCheckPossibility()
    {
        return OnCheck();
    }
}
