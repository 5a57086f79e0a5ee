/*
 * Reveals face-down encounter cards on map layout slots as an action in a behaviour graph.
 * OnExecute rebuilds m_slots with candidate slots. It can keep only slots reachable from the last
 * selected slot, and only those passing m_condition. RevealCards then orders the slots by path
 * distance or at random, trims the list to the requested count and hands it to the map-reveal UI.
 * OnRevealComplete is the UI's completion callback: it records the revealed cards and ends the
 * action. m_slots is the state shared by these three steps, and the callback reads it again after
 * the UI has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

using NodeCanvas.Framework;

[Name ("Reveal Map")]
[Category ("Map")]
public class RevealMapTask : ActionTask, IKeywordOwner, ITaskAssignable<ConditionTask>, ITaskHolder, ITaskAssignable
{
    [SerializeField, HideInInspector] public BBParameter<bool> m_moveCamera = new BBParameter<bool>(true);
    [SerializeField, HideInInspector] public BBParameter<int> m_numCards;
    [SerializeField, HideInInspector] public BBParameter<bool> m_all;
    [SerializeField, HideInInspector] public BBParameter<bool> m_sort;
    /// <summary>
    /// Receives a CardLink for each revealed card. Entries are appended only when the parameter
    /// already holds a list, and entries already in it are kept.
    /// </summary>
    [SerializeField, HideInInspector] public BBParameter<List<CardLink>> m_bbRevealedCards = new BBParameter<List<CardLink>>();
    [SerializeField, HideInInspector] public BBParameter<bool> m_checkPath;
    [SerializeField, HideInInspector] public BBParameter<bool> m_triggerOnMapRevealEvent = new BBParameter<bool>(true);
    /// <summary>
    /// Optional per-slot filter, evaluated with each candidate slot as its agent. It may be a
    /// ConditionList: the info text unpacks that recursively and Keywords unpacks it one level.
    /// </summary>
    [SerializeField, HideInInspector] public ConditionTask m_condition;

    private List<MapLayoutSlot> m_slots = new List<MapLayoutSlot>();

    protected override string info 
    { 
        get 
        {
            string retVal = ( m_all ? "Reveal All Map Slots" : "Reveal " + m_numCards + " Map Slots" );
            if( m_condition != null )
            {
                retVal += "\n<i>" + GetConditionInfo( m_condition ) + "</i>";
            }
            return retVal;
        } 
    }

    protected override void OnExecute()
    {
        // Player is at position
        // which slots are face down?
        m_slots.Clear();
        // A slot qualifies when it holds cards, its top card is an EncounterCard not yet revealed,
        // and it is not the slot last selected on the map.
        Map.Instance.MapLayout.Slots.ForEach( s => 
            {
                if( s.Cards.Count > 0 )
                {
                    var c = s.TopCard as EncounterCard;
                    if( c != null && c.Revealed == false && s != Map.Instance.LastSelectedSlot)
                    {
                        if( m_checkPath.value )
                        {
                            // With path checking on, a slot with no successful actionable path
                            // from the last selected slot is dropped. The return only leaves this
                            // lambda, so ForEach goes on to the next slot.
                            if( Map.Instance.FindActionablePath( Map.Instance.LastSelectedSlot.SimplePathNode, s.SimplePathNode ).Successful == false )
                            {
                                return;
                            }
                        }

                        m_slots.Add( s );
                    }
                }
            } );
        
        if( m_condition != null )
        {
            // Walking backwards lets RemoveAt delete the current entry without shifting the
            // indices still to be visited.
            for( int i = m_slots.Count - 1; i >= 0; --i )
            {
                var cur = m_slots[ i ];
                if( m_condition.CheckCondition( NodeCanvas.Framework.Agent.Make( cur ), blackboard, nestedBlackboards ) == false )
                {
                    m_slots.RemoveAt( i );
                }
            }
        }

		// With no candidates left the action succeeds at once and the UI is never shown.
		if( m_slots.Count > 0 )
        {
        	StartCoroutine( RevealCards() );
        }
        else 
        {
        	EndAction( true );
        }
    }




    private IEnumerator RevealCards()
    {
        var map = Map.Instance;

        // Random order?
        if( m_sort )
        {
            // Map sort order
            var slot = map.LastSelectedSlot;
            // OrderBy is stable and ascending, so the nearest slots come first and are the ones
            // kept by the trim below. Each slot's distance comes from its own path search.
            m_slots = m_slots.OrderBy( ( s ) => map.FindActionablePath( slot.SimplePathNode, s.SimplePathNode ).Distance ).ToList();
        }
        else 
        {
            // Random order
            m_slots.Shuffle();
        }

        if( m_all == false )
        {
            // How many to show?
            int removeCount = m_slots.Count - m_numCards;
            // Example: 7 candidates and m_numCards 3 give removeCount 4, and RemoveRange(3, 4)
            // keeps the first three. With m_numCards 0 or less, or no more candidates than
            // requested, nothing is removed and every candidate is revealed.
            if( m_numCards > 0 && removeCount > 0 )
            {
                // Remove the rest
                m_slots.RemoveRange( m_numCards, removeCount );
            }
        }

        // The UI gets the trimmed list plus the camera and reveal-event flags, and calls
        // OnRevealComplete when done. The action ends in that callback, not when this coroutine
        // returns.
        yield return StartCoroutine( UI2D.Instance.RevealMapLayoutSlots.Show( m_slots, m_moveCamera.value, m_triggerOnMapRevealEvent.value, OnRevealComplete ) );
    }

    /// <summary>
    /// Builds the links from the slots still in m_slots, taking each slot's current top card and
    /// recording only EncounterCards.
    /// </summary>
    private void OnRevealComplete( IEnumerable< Card > a_revealedCards )
    {
        if( m_bbRevealedCards != null && m_bbRevealedCards.value != null )
        {
            for( int i = 0; i < m_slots.Count; ++i )
            {
                var cur = m_slots[ i ];
                var c = cur.TopCard as EncounterCard;
                if( c != null )
                {
                    m_bbRevealedCards.value.Add( new CardLink( c ) );
                }
            }
        }

        EndAction( true );
    }


    /// <summary>
    /// Builds the italic condition summary. A ConditionList is expanded recursively, one line per
    /// member. A ConditionTaskMapLayoutSlot contributes its non-empty summaryInfo, and any other
    /// condition contributes an empty string.
    /// </summary>
    private string GetConditionInfo( ConditionTask a_condition )
    {
        string retVal = string.Empty;

        if( a_condition != null )
        {
            var list = a_condition as ConditionList;
            if( list != null )
            {
                foreach( var task in list.conditions )
                {
                    if( string.IsNullOrEmpty( retVal ) )
                    {
                        retVal = GetConditionInfo( task );
                    }
                    else 
                    {
                        retVal += "\n" + GetConditionInfo( task );
                    }
                }
            }
            else 
            {
                var r = a_condition as ConditionTaskMapLayoutSlot;
                if( r != null )
                {
                    string info = r.summaryInfo;
                    if( string.IsNullOrEmpty( info ) == false )
                    {
                        if( string.IsNullOrEmpty( retVal ) )
                        {
                            retVal = info;
                        }
                        else 
                        {
                            retVal += "\n" + info;
                        }
                    }
                }
            }
        }

        // A member that returns empty still adds a separator, so doubled newlines are collapsed.
        // Example: members "A", "" and "B" build "A\n\nB", which becomes "A\nB".
        return retVal.Replace( "\n\n", "\n" );
    }

    /// <summary>
    /// Yields the keywords of the condition itself, or of each direct member when it is a
    /// ConditionList. Members that are not IKeywordOwner contribute nothing, and lists are unpacked
    /// only one level.
    /// </summary>
    public IEnumerable<Keyword> Keywords 
    { 
        get 
        {
            if( m_condition != null )
            {
                ConditionList condList = m_condition as ConditionList;

                if( condList != null )
                {
                    foreach( var condition in condList.conditions )
                    {
                        IKeywordOwner owner = condition as IKeywordOwner;
                        if( owner != null )
                        {
                            foreach( var keyword in owner.Keywords )
                            {
                                yield return keyword;
                            }
                        }
                    }
                }
                else 
                {
                    IKeywordOwner owner = m_condition as IKeywordOwner;
                    if( owner != null )
                    {
                        foreach( var keyword in owner.Keywords )
                        {
                            yield return keyword;
                        }
                    }
                }
            }
        } 
    }

    /// <summary>
    /// Lets the editor assign the condition. The setter casts, so assigning a Task that is not a
    /// ConditionTask throws InvalidCastException, while null clears it.
    /// </summary>
    public Task task 
    { 
        get 
        {
            return m_condition;    
        } 
        set 
        {
            m_condition = (ConditionTask)value;
        } 
    }

    /// <summary>
    /// Yields the condition as the only child task, or nothing when none is set.
    /// </summary>
    public IEnumerable< Task > Tasks 
    { 
        get 
        {
            if( m_condition != null )
            {
                yield return m_condition;
            }
        } 
    }
}
