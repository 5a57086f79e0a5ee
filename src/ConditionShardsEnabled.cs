/*
 * Node-graph condition that passes only while the ShardManager disable flag is off, and gives the
 * same answer when asked whether passing is possible.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[Name("Shards Feature Enabled")]
public class ConditionShardsEnabled : ConditionTask
{
    protected override string info
    {
        get
        {
            return "Is the shard feature enabled?";
        }
    }

    protected override bool OnCheck()
    {
        return !ShardManager.DISABLE_SHARDS;
    }

    protected override bool OnCheckPossibility()
    {
        return OnCheck();
    }
}
