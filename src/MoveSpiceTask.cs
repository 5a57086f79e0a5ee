/*
 * Moves every spice whose Id matches the resolved spice prefab out of the map slots that pass an
 * optional column/row filter. In plain mode each spice targets its slot's grid position plus
 * m_direction. In smart mode each spice is sent to a random orthogonal neighbour that holds cards
 * and is not topped by a blocking card, preferring neighbours absent from m_undesirablePositions.
 * A spice whose target has no slot is destroyed; every other spice is tracked in m_spicesToMove
 * and told to MoveTo. The action ends when the last tracked spice raises OnSpiceMoved, or at once
 * if none were tracked. Callbacks are cleared before each execution and on stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Map")]
[Name("Move Spice (LEGACY)")]
public class MoveSpiceTask : ActionTask, ITaskHolderProxy
{
    [SerializeField, HideInInspector]
    public bool m_smartMove;
    [SerializeField, HideInInspector]
    public BBParameter<Vector2> m_direction;
    [SerializeField, HideInInspector]
    public BBParameter<Vector2> m_position;
    [SerializeField, HideInInspector]
    public bool m_checkPositionX;
    [SerializeField, HideInInspector]
    public bool m_checkPositionY;
    [SerializeField, HideInInspector]
    public bool m_inverseCheckPosition;
    [SerializeField, HideInInspector]
    public SpiceLink m_spicePrefab = new SpiceLink();
    [SerializeField, HideInInspector]
    public bool m_setRotation;
    [SerializeField, HideInInspector]
    public BBParameter<Spice.Direction> m_rotation = Spice.Direction.Up;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_useHeadingAsRotation = false;
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_blockingCards;
    [SerializeField, HideInInspector]
    public BBParameter<List<Vector2>> m_undesirablePositions = new BBParameter<List<Vector2>>();

    /// <summary>
    /// Spices subscribed to OnSpiceMoved that have not reported arrival yet; the action ends when
    /// this list empties.
    /// </summary>
    List<Spice> m_spicesToMove = new List<Spice>();

    /// <summary>
    /// Editor summary text. The position line appears only when at least one of the check flags is
    /// set, showing the whole vector, only .X or only .Y accordingly.
    /// </summary>
    protected override string info
    {
        get
        {
            var spiceResolved = m_spicePrefab.Resolve();

            string info = string.Empty;
            if (m_smartMove)
            {
                info += "Smart move all spice";
            }
            else
            {
                info += "Move all spice " + (m_direction == null ? "*SELECT DIRECTION*" : m_direction.value.ToString());
            }
            
            info += "\n" + (spiceResolved != null ? spiceResolved.ToString() : "*SELECT SPICE*");

            if (m_checkPositionX && m_checkPositionY)
            {
                info += "\n<b>" + (m_inverseCheckPosition == false ? string.Empty : "NOT ") + "in position </b>" +
                    (m_position.isNone ? "<b>*SELECT VECTOR2*</b>" : m_position.ToString());
            }
            else if (m_checkPositionX)
            {
                info += "\n<b>" + (m_inverseCheckPosition == false ? string.Empty : "NOT ") + "in column </b>";
                if(m_position.isNone)
                {
                    info += "<b>*SELECT VECTOR2*</b>";
                }
                else if (m_position.useBlackboard)
                {
                    info += m_position.ToString() + "<b>.X</b>";
                }
                else
                {
                    info += "<b>" + m_position.value.x.ToString() + "</b>";
                }
            }
            else if(m_checkPositionY)
            {
                info += "\n<b>" + (m_inverseCheckPosition == false ? string.Empty : "NOT ") + "in row </b>";
                if(m_position.isNone)
                {
                    info += "<b>*SELECT VECTOR2*</b>";
                }
                else if (m_position.useBlackboard)
                {
                    info += m_position.ToString() + "<b>.Y</b>";
                }
                else
                {
                    info += "<b>" + m_position.value.y.ToString() + "</b>";
                }
            }

            return info;
        }
    }

    /// <summary>
    /// Works in two phases: first it collects a SpiceMoveData for every spice to move across all
    /// slots, then it applies them.
    /// </summary>
    protected override void OnExecute()
    {
        Map map = Map.Instance;
        List<MapLayoutSlot> allSlots = map.MapLayout.Slots;
        List<SpiceMoveData> spicesToMove = new List<SpiceMoveData>();

        Spice spicePrefab = m_spicePrefab.Resolve();

        for (int i = 0; i < allSlots.Count; i++)
        {
            MapLayoutSlot startSlot = allSlots[i];

            // Check the current column and/or row
            if (!m_position.isNone)
            {
                // Normal mode keeps only slots inside the checked column and/or row. Inverse mode
                // with both flags skips just the one cell; with one flag it skips the whole column
                // or row. Example with position (2,3) and both flags: normal keeps only (2,3),
                // while inverse skips (2,3) but keeps (2,5). With neither flag set, no slot is
                // skipped in either mode.
                if (!m_inverseCheckPosition)
                {
                    if ((m_checkPositionX && !startSlot.InColumn(m_position.value.x))
                        || (m_checkPositionY && !startSlot.InRow(m_position.value.y)))
                    {
                        continue;
                    }
                }
                else
                {
                    if (m_checkPositionX && m_checkPositionY)
                    {
                        if (startSlot.InColumn(m_position.value.x))
                        {
                            if (startSlot.InRow(m_position.value.y))
                            {
                                continue;
                            }
                        }
                    }
                    else if ((m_checkPositionX && startSlot.InColumn(m_position.value.x)) ||
                    (m_checkPositionY && startSlot.InRow(m_position.value.y)))
                    {
                        continue;
                    }
                }
            }

            if (startSlot.Spices.Count <= 0)
            {
                continue;
            }

            bool canMove = false;
            List<Vector2> positions = null;
            if (m_smartMove)
            {
                List<Vector2> validSlots = new List<Vector2>();

                // Probes the four orthogonal neighbours at offsets (-1,0), (0,-1), (1,0) and
                // (0,1).
                AddValidSlotPosition(validSlots, map.MapLayout, startSlot.GridPosition + new Vector2(-1.0f, 0.0f));
                AddValidSlotPosition(validSlots, map.MapLayout, startSlot.GridPosition + new Vector2(0.0f, -1.0f));
                AddValidSlotPosition(validSlots, map.MapLayout, startSlot.GridPosition + new Vector2(1.0f, 0.0f));
                AddValidSlotPosition(validSlots, map.MapLayout, startSlot.GridPosition + new Vector2(0.0f, 1.0f));

                List<Vector2> desiredSlots = new List<Vector2>();
                for (int index = 0; index < validSlots.Count; ++index)
                {
                    AddDesiredPosition(desiredSlots, validSlots[index]);
                }

                // Desired neighbours win, and any valid neighbour is the fallback. If there are
                // none, nothing is queued and these spices stay put.
                if (desiredSlots.Count > 0)
                {
                    canMove = true;
                    positions = desiredSlots;
                }
                else if (validSlots.Count > 0)
                {
                    canMove = true;
                    positions = validSlots;
                }

                if (canMove)
                {
                    List<Spice> spices = startSlot.Spices.Where(s => s.Id == spicePrefab.Id).ToList();

                    List<Vector2> remainingPositions = new List<Vector2>();
                    // Targets are drawn at random without replacement and the pool is refilled
                    // once empty, so spices spread evenly. Example: three spices and two targets
                    // give the first two spices distinct targets, and the third draws from the
                    // refilled pair.
                    for (int index = 0; index < spices.Count; ++index)
                    {
                        if (remainingPositions.Count == 0)
                        {
                            remainingPositions.AddRange(positions);
                        }

                        int ind = Random.Range(0, remainingPositions.Count);
                        spicesToMove.Add(new SpiceMoveData() { GridPosition =  remainingPositions[ind], Spice = spices[index] });
                        remainingPositions.RemoveAt(ind);
                    }
                }
            }
            else
            {
                // Plain mode does not check whether the target slot exists; a missing destination
                // causes the spice to be destroyed in the apply loop below.
                canMove = true;
                List<Spice> spices = startSlot.Spices.Where(s => s.Id == spicePrefab.Id).ToList();

                for (int index = 0; index < spices.Count; ++index)
                {
                    spicesToMove.Add(new SpiceMoveData() {GridPosition = startSlot.GridPosition + (Vector2)m_direction, Spice = spices[index]});
                }
            }
        }

        // Drops subscriptions left from a previous execution before new ones are added.
        ClearSpiceCallbacks();
        for (int ind = 0; ind < spicesToMove.Count; ++ind)
        {
            var data = spicesToMove[ind];
            Spice spice = data.Spice;

            MapLayoutSlot destSlot = map.MapLayout.GetSlot(spicesToMove[ind].GridPosition);

            if (destSlot == null)
            {
                // Destroy spice if it is being moved into an empty slot position
                spice.Destroy("spice_destroyed");
            }
            else
            {
                // Subscribes before MoveTo so the completion callback cannot be missed.
                m_spicesToMove.Add(spice);
                spice.OnSpiceMoved += OnSpiceMoved;

                Quaternion rotation = spice.transform.rotation;
                // Without m_setRotation the spice keeps its current rotation.
                if(m_setRotation)
                {
                    if(m_useHeadingAsRotation.value == true)
                    {
                        // The vector points from the destination back to the current slot; the
                        // extra 180° yaw turns the look rotation around so the spice faces the
                        // destination.
                        Vector3 direction = spice.Slot.transform.position - destSlot.transform.position;
                        rotation = Quaternion.LookRotation(direction) * Quaternion.Euler(0, -180, 0);
                    }
                    else
                    {
                        rotation = Spice.GetRotation(m_rotation.isNone ? Spice.Direction.Up : m_rotation.value);
                    }
                }
                spice.MoveTo(destSlot, rotation);
            }
        }

        // No callback will ever fire when every spice was destroyed or none matched, so the action
        // must end here.
        if (m_spicesToMove.Count == 0)
        {
            EndAction(true);
        }
    }

    /// <summary>
    /// Adds the position only if a slot exists there, holds at least one card, and its top card's
    /// Id matches no blocking card. Null or unresolvable list entries are logged and skipped.
    /// </summary>
    void AddValidSlotPosition(List<Vector2> a_validSlots, MapLayout a_mapLayout, Vector2 a_position)
    {
        MapLayoutSlot slot = a_mapLayout.GetSlot(a_position);
        if (slot != null && slot.Cards.Count > 0)
        {
            // A blackboard-bound list set to none skips the blocking check entirely, which
            // Validate reports for smart mode. An unbound list whose value is null blocks nothing.
            if ((m_blockingCards.useBlackboard == false) || 
                (m_blockingCards.isNone == false))
            {
                if (m_blockingCards.value != null)
                {
                    for (int ind = 0; ind < m_blockingCards.value.Count; ++ind)
                    {
                        var cardToMatch = m_blockingCards.value[ind] == null ? null : m_blockingCards.value[ind].Resolve();
                        if (cardToMatch == null)
                        {
                            Debug.LogError((node == null ? string.Empty : "Node " + node.ID)
                                + ": MoveSpiceTask m_blockingCards[" + ind + "] is null!");
                        }
                        else
                        {
                            // A null top card rejects the slot, but only once a resolvable
                            // blocking entry is reached; with an empty list the slot is accepted.
                            if (slot.TopCard == null)
                            {
                                return;
                            }

                            if (cardToMatch.CardData.Id == slot.TopCard.CardData.Id)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            a_validSlots.Add(a_position);
        }
    }

    /// <summary>
    /// Compares rounded coordinates, so (1.98, 3.02) matches an undesirable entry (2, 3). A null
    /// list makes the ?.Count comparison false, so the loop does not run and every position counts
    /// as desired.
    /// </summary>
    void AddDesiredPosition(List<Vector2> a_desiredSlots, Vector2 a_position)
    {
        for (int ind = 0; ind < m_undesirablePositions.value?.Count; ++ind)
        {
            var pos = m_undesirablePositions.value[ind];
            if (Mathf.RoundToInt(pos.x) == Mathf.RoundToInt(a_position.x) &&
                Mathf.RoundToInt(m_undesirablePositions.value[ind].y) == Mathf.RoundToInt(a_position.y))
            {
                return;
            }
        }

        a_desiredSlots.Add(a_position);
    }

    /// <summary>
    /// Unsubscribes the arrived spice and ends the action once the last tracked spice has arrived.
    /// </summary>
    void OnSpiceMoved(Spice a_spice, MapLayoutSlot a_slot)
    {
        a_spice.OnSpiceMoved -= OnSpiceMoved;

        m_spicesToMove.Remove(a_spice);
        if (m_spicesToMove.Count <= 0)
        {
            EndAction(true);
        }
    }

    /// <summary>
    /// Unsubscribes every tracked spice and empties the list, so spices from a stopped or earlier
    /// run cannot end this action later.
    /// </summary>
    void ClearSpiceCallbacks()
    {
        if (m_spicesToMove != null && m_spicesToMove.Count > 0)
        {
            foreach (var spice in m_spicesToMove)
            {
                spice.OnSpiceMoved -= OnSpiceMoved;
            }
        }

        m_spicesToMove.Clear();
    }

    /// <summary>
    /// Clearing on stop keeps spices still in transit from calling EndAction after the task was
    /// interrupted.
    /// </summary>
    protected override void OnStop()
    {
        ClearSpiceCallbacks();
        base.OnStop();
    }

    /// <summary>
    /// Appends problems to the base message. The EffectController search includes inactive children
    /// because of the true argument.
    /// </summary>
    public override string Validate()
    {
        string invalidMsg = base.Validate();

        Spice spice = m_spicePrefab.Resolve();
        if (spice != null)
        {
            EffectController[] spiceEffectControllers = spice.GetComponentsInChildren<EffectController>(true);
            if (spiceEffectControllers.Length > 0)
            {
                invalidMsg += (node == null ? string.Empty : "Node " + node.ID) + ": '" + name +
                    "' -> MoveSpiceTask's spice prefab (" + spice + ") contains EffectControllers! Replace SFX with AmbientController and remove ParticleEffectController.'";
            }
        }

        // Mirrors the case in AddValidSlotPosition where a bound-but-none list silently disables
        // blocking.
        if (m_smartMove && m_blockingCards.useBlackboard && m_blockingCards.isNone)
        {
            invalidMsg += '\n';
            invalidMsg += (node == null ? string.Empty : "Node " + node.ID) + ": '" + name + "' -> m_blockingCards cannot be isNone!";
        }

        return invalidMsg;
    }

    #region Task Holder Handling
    /// <summary>
    /// Exposes the resolved spice prefab as a task holder, yielding nothing while it does not
    /// resolve.
    /// </summary>
    public IEnumerable<ITaskHolder> GetTaskHolders()
    {
        Spice spicePrefab = m_spicePrefab.Resolve();
        if (spicePrefab != null)
        {
            yield return spicePrefab;
        }
    }

    /// <summary>
    /// Same as GetTaskHolders, but exposes the prefab as a task holder proxy.
    /// </summary>
    public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
    {
        Spice spicePrefab = m_spicePrefab.Resolve();
        if (spicePrefab != null)
        {
            yield return spicePrefab;
        }
    }
    #endregion Task Holder Handling

    /// <summary>
    /// Pairs a spice with the grid position it should move to; the position may lie outside the
    /// layout.
    /// </summary>
    struct SpiceMoveData
    {
        public Vector2 GridPosition;
        public Spice Spice;
    }
}
