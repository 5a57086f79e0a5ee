/*
 * Ends with success as soon as it runs, changing nothing. Its other role is to expose, through
 * GetCards, the Card assets resolved from m_cardPrefabs.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Map")]
[Name("Queue Tamper (DEPRECATED)")]
public class MapTamperQueueTask : ActionTask, ICardHolder
{
    [BlackboardOnly]
    public BBParameter<List<CardLink>> m_cardPrefabs = new BBParameter<List<CardLink>>();

    protected override void OnExecute()
    {
        this.EndAction(true);
    }
    /// <summary>
    /// A null list yields nothing, and links whose Resolve returns null are skipped, so fewer cards
    /// than links can come back.
    /// </summary>
    public IEnumerable<Card> GetCards()
    {
        if (this.m_cardPrefabs.value != null)
        {
            for (int i = 0; i < this.m_cardPrefabs.value.Count; i++)
            {
                Card asset = this.m_cardPrefabs.value[i].Resolve();
                if (asset != null)
                {
                    yield return asset;
                }
            }
        }
        yield break;
    }
}
