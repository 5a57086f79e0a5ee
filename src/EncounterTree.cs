/*
 * Runs an encounter as a walk through its nodes: EnterPrimeNode enters the prime node, and
 * Continue follows one outgoing connection of the current node. Continue stops the graph when the
 * index is out of range, when continuing is disabled, or when the static CanEnterNode gate
 * refuses. Instancing creates and caches nested encounters, page nodes get sequential ids, and a
 * one-shot delay can be set for the next page.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Serialization;

[Serializable]
public class EncounterTree : Graph, IStringLibraryOwner
{
    /// <summary>
    /// When null, every node may be entered; otherwise a false result stops the graph instead of
    /// entering the node.
    /// </summary>
    public static CanEnterDelegate CanEnterNode = null;

    [SerializeField]
    private SerializationContext m_serializationContext;
    /// <summary>
    /// Highest id handed to a page node so far; -1 means none yet, so the first page gets 0.
    /// </summary>
    [SerializeField]
    private int m_lastPageNodeId = -1;

    /// <summary>
    /// Nested encounter instances keyed by the prefab's Id, so each prefab is instantiated only
    /// once while its entry remains.
    /// </summary>
    private Dictionary<string, Encounter> m_nestedEncounterInstances = new Dictionary<string, Encounter>();
    private Node m_currentNode;
    private AnnouncementsCollection m_announcements = new AnnouncementsCollection();
    private float m_nextPageDelay;
    private bool m_disableContinue;

    public delegate bool CanEnterDelegate();
    public delegate void OnNodeEnteredDelegate<T>(T a_node) where T : ETNode;

    public override Type baseNodeType
    {
        get { return typeof(ETNode); }
    }

    public override bool requiresAgent
    {
        get { return false; }
    }

    public override bool requiresPrimeNode
    {
        get { return true; }
    }

    public override bool autoSort
    {
        get { return true; }
    }

    public SerializationContext SerializationContext
    {
        get
        {
            return m_serializationContext;
        }
    }

    public int LastPageNodeId
    {
        get { return m_lastPageNodeId; }
        set { m_lastPageNodeId = value; }
    }

    public Node CurrentNode
    {
        get
        {
            return m_currentNode;
        }
    }

    public bool DisableContinue
    {
        get { return m_disableContinue; }
        set { m_disableContinue = value; }
    }

    public AnnouncementsCollection Announcements
    {
        get
        {
            return m_announcements;
        }
    }

    #region IStringLibraryOwner

    public StringLibrary StringLibrary
    {
        get
        {
            Encounter encounter = agent.Component as Encounter;
            if (encounter != null)
            {
                return encounter.StringLibrary;
            }
            return null;
        }
    }

    #endregion

    #region Serialization

    protected override void PreGraphSerialize()
    {
        base.PreGraphSerialize();
        // Passes the serialized context to the JSON serializer by reference before the graph is
        // written.
        JSONSerializer.SetContext(ref m_serializationContext);
    }

    protected override void PostGraphSerialize()
    {
        base.PostGraphSerialize();
    }

    #endregion

    #region Instancing

    public override void OnInstanced(Transform a_transform)
    {
        base.OnInstanced(a_transform);

        for (int i = 0; i < allNodes.Count; i++)
        {
            EncounterNode encounterNode = allNodes[i] as EncounterNode;
            if (encounterNode != null && !encounterNode.LazyInstantiate)
            {
                encounterNode.InstantiateEncounter(this, a_transform);
            }
        }
    }

    public Encounter GetNestedEncounterInstance(Encounter a_encounterPrefab, Transform a_parent)
    {
        Encounter result = null;
        // Creates and caches the instance on the first request for a prefab Id; later calls return
        // the cached instance.
        if (!m_nestedEncounterInstances.TryGetValue(a_encounterPrefab.Id, out result))
        {
            result = ObjectUtils.Instantiate<Encounter>(a_encounterPrefab, a_parent, true);
            m_nestedEncounterInstances.Add(a_encounterPrefab.Id, result);
        }
        return result;
    }

    public void RemoveNestedEncounterInstance(Encounter a_encounterInstance)
    {
        if (a_encounterInstance != null)
        {
            // Removal uses the instance's own Id as the key; a null instance is ignored.
            m_nestedEncounterInstances.Remove(a_encounterInstance.Id);
        }
    }

    #endregion

    #region Node IDs

    public override void UpdateNodeIDs(bool alsoReorderList)
    {
        base.UpdateNodeIDs(alsoReorderList);
        UpdatePageNodeIds();
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        // Calls Init on every ETNode in the graph so each one runs its OnInit hook.
        IEnumerator<ETNode> e = this.GetAllNodesOfType<ETNode>().GetEnumerator();
        while (e.MoveNext())
        {
            ETNode node = e.Current;
            node.Init();
        }
    }

    #endregion

    public void EnterPrimeNode()
    {
        EnterNode(primeNode);
    }

    public void Continue(int a_index = 0)
    {
        // The index must be in 0 to Count-1: with two connections, 0 and 1 enter a target, while 2
        // or -1 stop the graph.
        if (DisableContinue || a_index < 0 || a_index > m_currentNode.outConnections.Count - 1)
        {
            Stop();
            return;
        }

        EnterNode(m_currentNode.outConnections[a_index].targetNode);
    }

    private void EnterNode(Node a_node)
    {
        // The current node changes only when the gate allows; otherwise the graph stops and the
        // previous node stays current.
        if (CanEnterNode == null || CanEnterNode())
        {
            m_currentNode = a_node;
            m_currentNode.Execute(agent, blackboard, nestedBlackboards);
        }
        else
        {
            Stop();
        }
    }

    private void UpdatePageNodeIds()
    {
        List<PageNode> pageNodes = this.GetAllNodesOfType<PageNode>();
        foreach (PageNode pageNode in pageNodes)
        {
            // Only nodes with a negative id are numbered, so existing ids stay stable: with a last
            // id of 4, two new pages get 5 and 6.
            if (pageNode.PageNodeId < 0)
            {
                m_lastPageNodeId++;
                pageNode.PageNodeId = m_lastPageNodeId;
            }
        }
    }

    #region Decorative Delay Between Pages

    public void SetNextPageDelay(float a_delay)
    {
        m_nextPageDelay = a_delay;
    }

    /// <summary>
    /// Reads and clears the delay, so it applies to one page transition only; the next call returns
    /// 0 unless it is set again.
    /// </summary>
    public float ConsumeNextPageDelay()
    {
        float delay = m_nextPageDelay;
        m_nextPageDelay = 0f;
        return delay;
    }

    #endregion
}
