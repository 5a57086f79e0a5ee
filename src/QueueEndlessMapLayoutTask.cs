/*
 * Queues a map layout onto the current endless dungeon. DungeonSize walks from Challenge.Instance
 * to its Dungeon and then to a Size that must be a DungeonSizeEndless, giving null if any step is
 * missing. OnExecute adds a new MapLayoutData built from the resolved definition's data. Any
 * missing piece skips the queueing, but the action still ends.
 */
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Map")]
[Name("Queue Endless Map Layout")]
public class QueueEndlessMapLayoutTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<MapLayoutDefinitionLink> m_mapLayout = new BBParameter<MapLayoutDefinitionLink>();

    /// <summary>
    /// Returns null when there is no challenge, no dungeon, or a size that is not endless, so
    /// non-endless runs make this task a no-op.
    /// </summary>
    private DungeonSizeEndless DungeonSize
    {
        get
        {
            Challenge challengeInstance = Challenge.Instance;
            if (challengeInstance == null)
            {
                return null;
            }
            
            Dungeon dungeonInstance = challengeInstance.Dungeon;
            if (dungeonInstance == null)
            {
                return null;
            }

            DungeonSizeEndless dungeon = dungeonInstance.Size as DungeonSizeEndless;
            if (dungeon == null)
            {
                return null;
            }

            return dungeon;
        }
    }

    protected override string info
    {
        get { return string.Format("Queue {0} to Endless Dungeon", agentInfo); }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        DungeonSizeEndless dungeon = DungeonSize;

        // The link is checked with IsNull before calling Resolve, and Resolve can still return
        // null, which is checked separately below.
        if(dungeon != null && m_mapLayout != null && !m_mapLayout.value.IsNull)
        {
            MapLayoutDefinition mapLayoutDefinition = m_mapLayout.value.Resolve();

            if(mapLayoutDefinition != null)
            {
                // Each run queues a new MapLayoutData object built from the definition's Data.
                dungeon.QueueMapLayoutData(new Fentera.Data.MapLayoutData(mapLayoutDefinition.Data));
            }
        }

        EndAction();
    }
}
