using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Custom Quest Node that places cards into the map, based on positioning
/// options and optional square filling.
/// </summary>
[Name("Quest")]
[Category("Card")]
public class QuestTask : ActionTask, ICardHolder, IKeywordOwner
{
    /// <summary>
    /// When this resolves to a card it takes priority over m_bbQuestCard.
    /// </summary>
    [SerializeField, HideInInspector]
    public CardLink m_questCardPrefab = new CardLink();

    /// <summary>
    /// Used pick a quest card for the quest if the quest card prefab is not set.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<CardLink> m_bbQuestCard;
    /// <summary>
    /// Used to pick a position to place the card on the map near to.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<CardLink> m_bbTargetCard;
    /// <summary>
    /// When set with a grid position, this takes priority over m_targetSlot, m_bbTargetCard and
    /// calculated placement.
    /// </summary>
    [SerializeField, HideInInspector]
    public bool m_useGridPosition;
    [SerializeField, HideInInspector]
    public BBParameter<Vector2> m_targetGridPosition;
    /// <summary>
    /// Position the quest relative to a distance of the other tiles instead of calculating it
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<int> m_minDistance;
    /// <summary>
    /// A max of 0 means no upper limit only in the completed-slot and squash fallbacks; the first
    /// pass treats it as a real bound.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<int> m_maxDistance = 5;
    /// <summary>
    /// Positions a quest in distance using the m_minDistance and attempts to get closest to that number or as close as it can with m_maxDistance
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_placeClosestToDistance;
    /// <summary>
    /// Used to output the new card, in case value is needed in calculations
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<CardLink> m_bbNewCard;
    /// <summary>
    /// Used to output the new cards, in case value is needed in calculations
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_bbNewCards = new BBParameter<List<CardLink>>();
    /// <summary>
    /// Only checked when placing by grid position.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_targetBlockingCards = new BBParameter<List<CardLink>>();
    /// <summary>
    /// Cells listed here are treated as filled when calculated placement looks for room next to a
    /// slot.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<List<Vector2>> m_targetBlockingPositions = new BBParameter<List<Vector2>>();
    /// <summary>
    /// Sometimes level designers will rescale the map.  The slot they want the quest generated on will not correctly map to the slot at that position after the re-scale.
    /// Exists to provide users the ability to fix maps without scripting changes.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<MapLayoutSlot> m_targetSlot;
    /// <summary>
    /// Use to find the base of a path.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<CardLink> m_bbStartingCard;
    /// <summary>
    /// How many times to create the card
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<int> m_quantity;
    /// <summary>
    /// For old school encounter expansions
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_squashEncounters;
    /// <summary>
    /// Sets the discard on complete quest for this quest card
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_discardOnComplete;
    /// <summary>
    /// Whether to skip the zoom process. This will prevent card arrive events and audio.
    /// </summary>
    [SerializeField, HideInInspector]
    public bool m_skipZoom;

    /// <summary>
    /// Only place a quest if the target space is empty
    /// </summary>
    [SerializeField, HideInInspector]
    public bool m_onlyPlaceOnEmpty;

    /// <summary>
    /// Whether to reveal the quest on placement
    /// </summary>
    [SerializeField, HideInInspector]
    public bool m_revealed;

    /// <summary>
    /// Whether to complete the quest on placement
    /// </summary>
    [SerializeField, HideInInspector]
    public bool m_complete;

    /// <summary>
    /// Shared between placement and OnUnzoom. The silent-card loop overwrites it, so only the final
    /// assignment is the slot the zoomed card lands on.
    /// </summary>
    MapLayoutSlot m_questSlot;
    private bool m_reentrant;

    protected override void OnExecute()
    {
        // Reset because this task instance runs more than once and OnUnzoom reads m_questSlot; a
        // slot left from an earlier run would otherwise be reused.
        m_questSlot = null;
        // Every placement strategy below works only from slots that are not SpiceBlocked.
        var slots = Map.Instance.MapLayout.Slots.Where(s => !s.SpiceBlocked).ToList<MapLayoutSlot>();

        if (m_useGridPosition && !m_targetGridPosition.isNone)
        {
            // look for existing tile
            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                if (slot.IsAt(m_targetGridPosition.value))
                {
                    m_questSlot = slot;
                    break;
                }
            }

            // no slot at position? create one
            if (m_questSlot == null)
            {
                MapSlotData data = new MapSlotData();
                data.AllowedCategories = MapLayoutSlot.Category.Quest;
                // Coordinates are rounded, e.g. (2.6, 3.4) creates the slot at (3, 3). The new
                // slot only accepts quest cards.
                m_questSlot = Map.Instance.MapLayout.CreateSlot(Mathf.RoundToInt(m_targetGridPosition.value.x), Mathf.RoundToInt(m_targetGridPosition.value.y), data);
            }
            else // found slot already exists
            if (m_onlyPlaceOnEmpty)
            {
                // YOULOSE: failed to find an empty slot at that position 
                EndAction(true);
                // An occupied target with only-place-on-empty ends the action successfully without
                // placing anything.
                return;
            }
            else // check if we have blocking cards at the target position
            if (m_targetBlockingCards != null && m_targetBlockingCards.value != null)
            {
                if (m_questSlot == Map.Instance.LastSelectedSlot)
                {
                    // YOULOSE: we just arrived here but we want to put something one it, it should have been placed somewhere else
                    EndAction(true);
                    return;
                }

                // The slot is blocked when its top card shares an asset with any listed blocking
                // card.
                string m_questSlotAssetGuid = m_questSlot.TopCard.AssetGuid;
                for (int i = 0; i < m_targetBlockingCards.value.Count; i++)
                {
                    // YOULOSE: spot is blocked by a card
                    if (m_targetBlockingCards.value[i].AssetGuid == m_questSlotAssetGuid)
                    {
                        EndAction(true);
                        return;
                    }
                }
            }
        }
        else if (m_targetSlot != null && m_targetSlot.value != null)
        {           
            // Used as given, so it is not filtered by SpiceBlocked like the other slot lists.
            m_questSlot = m_targetSlot.value;
        }
        else if (m_bbTargetCard != null && m_bbTargetCard.value != null)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                Card card = slot.TopCard;
                // If no top card matches, m_questSlot stays null and the check below throws.
                if (card == m_bbTargetCard.value.Resolve())
                {
                    m_questSlot = slot;
                    break;
                }
            }
        }
        else
        {
            // Calculated placement creates its own cards and ends the action itself, so it must
            // skip the null check and the CreateQuestCard call below.
            CalculatedQuestPlacement(slots);
            return;
        }

        if (m_questSlot == null)
        {
            throw new System.NotSupportedException("No map layout slot found");
        }

        CreateQuestCard();
    }

    

    private void CalculatedQuestPlacement(List<MapLayoutSlot> a_slots)
    {
        int m_chosenQuantity = 1;
        // we want to start with the last card that was clicked and navigate outwards from that spot
        MapLayoutSlot baseSlot = Map.Instance.LastSelectedSlot;
        if (m_quantity.isNone == false && m_quantity.value > 1)
        {
            // A quantity of none or 1 or less gives one card. Larger values are capped, e.g. 80
            // gives 50: 49 silent cards plus one zoomed card.
            m_chosenQuantity = Mathf.Clamp(m_quantity.value, 2, 50);
        }

        // look for a different base slot from the assigned starting card
        if (m_bbStartingCard != null && m_bbStartingCard.value != null)
        {
            for (int i = 0; i < a_slots.Count; i++)
            {
                var slot = a_slots[i];
                Card card = slot.TopCard;
                if (card == m_bbStartingCard.value.Resolve())
                {
                    baseSlot = slot;
                    break;
                }
            }
        }

        // create silent cards 
        for (int i = 0; i < m_chosenQuantity - 1; i++)
        {
            // Every found slot is newly created, so the next search sees it as occupied. When
            // nothing is found, that silent card is skipped entirely, not queued.
            m_questSlot = FindTargetSlot(a_slots, baseSlot);
            if (m_questSlot != null)
            {
                CreateQuestCardSilent();
            }
        }

        // create the last quest
        m_questSlot = FindTargetSlot(a_slots, baseSlot);
        // In squash mode a missing slot ends the action with no final card. Otherwise the card is
        // still created and queued, and OnUnzoom sends it off-screen.
        if (!m_squashEncounters.isNone && m_squashEncounters.value && m_questSlot == null)
        {
            EndAction(true);
        }
        else
        {
            CreateQuestCard(m_questSlot == null);
        }

    }

    private void CreateQuestCard(bool a_queueCard = false, bool a_addToZoom = true)
    {
        // Stays null if neither quest source is set; Validate reports that case.
        Card card = null;        

        // look for prefab
        Card questPrefab = m_questCardPrefab.Resolve();
        if (questPrefab != null)
        {
            card = InstantiateQuestCardPrefab();
        }
        else if (m_bbQuestCard != null && m_bbQuestCard.value != null)
        {
            card = m_bbQuestCard.value.Resolve();
        }

        if (m_skipZoom)
        {
            OnUnzoom(card);
        }
        else
        {
            CardZoom.ZoomData zoomData = new CardZoom.ZoomData()
            {
                Card = card,
                ConfirmAction = OnStopZoom,
                ConfirmText = UIStrings.Instance.Continue
            };
            UI3D.Instance.CardZoom.Zoom(zoomData);
        }
        
        // Queue?
        if (a_queueCard)
        {
            EncounterCard encounterCard = card as EncounterCard;
            if (encounterCard != null)
            {
                Encounter.QueuedEncounterCards.Enqueue(encounterCard);
            }
        }
    }

    private void OnStopZoom(Card a_card)
    {
        // Selection is blocked before any transfer runs.
        UISelection.BlockSelection(a_card.Selectable);
        // Tokens are checked before shards, so a card that inherits both only waits for the token
        // transfer here.
        if (a_card is EncounterCard && !string.IsNullOrEmpty((a_card as EncounterCard).TokenAppearanceOwner) && Encounter.Instance.EncounterCard.InheritsAppearanceFrom(a_card as EncounterCard))
        {
            StartCoroutine(WaitForTokens(a_card as EncounterCard));
        }
        else if (a_card is EncounterCard && !string.IsNullOrEmpty((a_card as EncounterCard).ShardAppearanceOwner) && Encounter.Instance.EncounterCard.InheritsShardAppearanceFrom(a_card as EncounterCard))
        {
            StartCoroutine(WaitForShards(a_card as EncounterCard));
        }
        else
        {
            OnUnzoom(a_card);
        }
    }

    private IEnumerator WaitForShards(EncounterCard a_card)
    {
        // The card is only worked into the map after the transfer coroutine has finished.
        yield return StartCoroutine(ShardManager.Instance.TransferShard(Encounter.Instance.EncounterCard, a_card, "shards_transfer"));
        OnUnzoom(a_card);
    }

    private IEnumerator WaitForTokens(EncounterCard a_card)
    {
        yield return StartCoroutine(TokenManager.Instance.TransferTokens(Encounter.Instance.EncounterCard, a_card));
        OnUnzoom(a_card);
    }

    private void CreateQuestCardSilent()
    {
        Card card = null;
        // look for prefab
        Card questPrefab = m_questCardPrefab.Resolve();
        if (questPrefab != null)
        {
            card = InstantiateQuestCardPrefab();
        }
        else if (m_bbQuestCard != null && m_bbQuestCard.value != null)
        {
            card = m_bbQuestCard.value.Resolve();
        }

        // Add new card?
        if (m_bbNewCards != null && m_bbNewCards.value != null)
        {
            m_bbNewCards.value.Add(new CardLink(card));
        }

        if (m_complete)
        {
            var eventCard = card as EncounterCard;
            if(eventCard != null)
            {
                eventCard.IncreaseActivationCount();
            }
        }

        // map it
        MapAppendage app = MapAppendage.Create(card, m_questSlot);
        // No callback here, so silent cards never end the action. No zoom, token or shard transfer
        // happens for them, and m_bbNewCard is not set.
        MapAppendage.Apply(app, Map.Instance, null, false, m_revealed);
    }

    private Card InstantiateQuestCardPrefab()
    {
        EncounterCard card = Card.Create(m_questCardPrefab.Resolve(), DeckManager.Instance.EncounterDeck) as EncounterCard;
        // Created cards are owned by the encounter deck.
        card.CardData.InstantiatedOnDemand = true;

        // propagate DiscardOnComplete from flow to newly created card
        card.DiscardOnComplete = m_discardOnComplete.value;

        // transfer marking
        CardMark mark = CardMark.GetInheritedMark(ownerSystem);
        if(mark != null)
        {
            card.SetMark(mark);
        }

        // tokens
        if (!m_skipZoom && card.GetTokenAppearance() != null && Encounter.Instance.EncounterCard.InheritsAppearanceFrom(card))
        {
            // Hidden so the token or shard can be shown arriving through the transfer in
            // OnStopZoom. With skip zoom there is no transfer, so nothing is hidden.
            card.HideToken = true;
        }
        else if (!m_skipZoom && card.GetShardAppearance() != null && Encounter.Instance.EncounterCard.InheritsShardAppearanceFrom(card))
        {
            card.HideShard = true;
        }

        return card;
    }

    protected override string info
    {
        get
        {
            string pos = string.Empty;
            Card questPrefab = m_questCardPrefab.Resolve();
            if (questPrefab != null)
            {
                pos = "Quest: " + questPrefab;
            }
            else if (m_bbQuestCard != null )
            {
                pos += "Quest from BB";
            }
            else
            {
                pos += "<b>*SPECIFY QUEST SOURCE*</b>";
            }

            if (m_quantity.isNone == false && m_quantity.value > 1)
            {
                pos += "\nx" + m_quantity;
            }

            if (m_squashEncounters.isNone == false && m_squashEncounters.value)
            {
                pos += "\n<b>SQUASHES ENCOUNTERS</b>";
            }
            if (m_useGridPosition && m_targetGridPosition.isNone == false)
            {
                pos += "\n" + m_targetGridPosition.ToString();
            }
            return pos;
        }
    }

    private void OnUnzoom(Card a_card)
    {
        // work the card into the map
        if (m_bbNewCard != null)
        {
            m_bbNewCard.value = new CardLink(a_card);
        }

        if (m_bbNewCards != null && m_bbNewCards.value != null)
        {
            m_bbNewCards.value.Add(new CardLink(a_card));
        }

        if (m_complete)
        {
            var eventCard = a_card as EncounterCard;
            if (eventCard != null)
            {
                eventCard.IncreaseActivationCount();
            }
        }

        // Reached only when calculated placement found no slot; the card has been queued, and
        // unless it was completed it is parked off-screen.
        if (m_questSlot == null)
        {
            if (m_complete)
            {
                EndAction(true);
                return;
            }
            else
            {
                // deal card off-screen
                Card.Deal(a_card, DeckManager.Instance.OffscreenContainer, delegate (Card card, CardContainer container)
                {
                    OnQuestCardOffScreen(card, container);
                });
            }
        }
        else
        {
            // map it
            MapAppendage app = MapAppendage.Create(a_card, m_questSlot);
            // Only the final card ends the action, once it has arrived on the map. Silent cards
            // pass no callback.
            MapAppendage.Apply(app, Map.Instance, OnMapAppendageArrived, false, m_revealed);
        }
    }

    private void OnMapAppendageArrived()
    {
        EndAction(true);
    }

    private void OnQuestCardOffScreen(Card a_card, CardContainer a_cardContainer)
    {
        EndAction(true);
    }

    private MapLayoutSlot FindTargetSlot(List<MapLayoutSlot> a_slots, MapLayoutSlot a_slot)
    {
        if (!m_squashEncounters.isNone && m_squashEncounters.value)
        {
            return FindTargetSlotSquash(a_slot);
        }
        else
        {
            return FindTargetSlotEmpty(a_slots, a_slot);
        }
    }

    private MapLayoutSlot FindTargetSlotEmpty(List<MapLayoutSlot> a_slots, MapLayoutSlot a_slot)
    {
        // Get map
        Map map = Map.Instance;
        MapLayout mapLayout = map.MapLayout;
        MapLayoutSlot currentSlot = map.LastSelectedSlot;

        List<MapLayoutSlot> validSlots = new List<MapLayoutSlot>();

        // find open slot with empty expansion sockets - attempt to get to within distance
        MapLayoutSlot slot;
        for (int i = 0; i < a_slots.Count; i++)
        {
            slot = a_slots[i];
            var path = Map.Instance.FindActionablePath(a_slot.SimplePathNode, slot.SimplePathNode);
            // scratchDistance is stored on the slot itself and read again by the
            // closest-to-distance pass below. Unreachable slots get int.MaxValue so they never
            // pass the max check.
            slot.scratchDistance = path.Successful == false ? int.MaxValue : path.Distance;
            // Both bounds are inclusive here. The completed-slot fallbacks below treat the max as
            // exclusive and a max of 0 as no upper limit.
            if (slot.scratchDistance >= m_minDistance && slot.scratchDistance <= m_maxDistance && HasEmptyAdjacent(slot, mapLayout))
            {
                validSlots.Add(slot);
            }
        }

        if (validSlots.Count > 0)
        {
            MapLayoutSlot randomSlot = validSlots[Random.Range(0, validSlots.Count)];
            // The chosen slot is only a base; the quest goes into a new slot created next to it.
            return CreateMapLayoutSlot(randomSlot);
        }

        // if we don't find a slot within the distance try finding a close slot outside the distance
        validSlots.Clear();
        // find any open slot with empty expansion sockets
        for (int i = 0; i < a_slots.Count; i++)
        {
            slot = a_slots[i];
            if (HasEmptyAdjacent(slot, mapLayout))
            {
                validSlots.Add(slot);
            }
        }

        if (validSlots.Count > 0)
        {
            // attempt to reduce the list to the closest items
            if (m_placeClosestToDistance.value == true)
            {               
                int closestTo = int.MaxValue;

                // remap the valid option values 
                for (int i = 0; i < validSlots.Count; i++)
                {
                    MapLayoutSlot mapLayoutSlot = validSlots[i];
                    // Second pass only holds slots that failed the range, so each distance is
                    // remapped to how far it misses it. With min 3 and max 5, a distance of 6
                    // becomes 1 and a distance of 1 becomes 2, so the slot at 6 wins. Unreachable
                    // slots keep a huge value and lose to any reachable one.
                    if (mapLayoutSlot.scratchDistance > m_maxDistance) {
                        mapLayoutSlot.scratchDistance -= m_maxDistance;
                    }
                    else
                    {
                        mapLayoutSlot.scratchDistance = Mathf.Abs(mapLayoutSlot.scratchDistance - m_minDistance);
                    }
                    closestTo = Mathf.Min(closestTo, validSlots[i].scratchDistance);
                }

                // return only the closest distance items, removing the rest of the options from the list
                for (int i = validSlots.Count - 1; i >= 0; i--)
                {
                    if (validSlots[i].scratchDistance > closestTo)
                    {
                        validSlots.RemoveAt(i);
                    }
                }
            }

            MapLayoutSlot randomSlot = validSlots[Random.Range(0, validSlots.Count)];
            return CreateMapLayoutSlot(randomSlot);
        }

        // we're still not able to find a slot - search for a slot on the map to expand off
        List<MapLayoutSlot> actionableSlots = new List<MapLayoutSlot>();
        // Last resort: reuse an existing completed slot rather than a new one, never the base slot
        // or the one just visited.
        actionableSlots.AddRange(map.MapLayout.ActionableSlots.Where(s => s != a_slot && s != currentSlot));
        if (actionableSlots.Count > 0)
        {
            List<MapLayoutSlot> completedSlots = new List<MapLayoutSlot>();
            for (int i = 0; i < actionableSlots.Count; i++)
            {
                MapLayoutSlot completedSlot = actionableSlots[i];
                if (completedSlot.IsComplete)
                {
                    completedSlots.Add(completedSlot);
                }
            }

            // preferably use a completed slot within range
            validSlots.Clear();
            for (int i = completedSlots.Count - 1; i >= 0; i--)
            {
                var slotOption = completedSlots[i];
                int distToSlot = Map.Instance.FindActionablePath(a_slot.SimplePathNode, slotOption.SimplePathNode).Distance;
                // Path success is not checked in this pass; the reported Distance is used as is.
                if (distToSlot >= m_minDistance)
                {
                    if (m_maxDistance == 0 || distToSlot < m_maxDistance)
                    {
                        validSlots.Add(slotOption);
                    }
                }
            }

            // if we find a valid slot within bounds return it
            if (validSlots.Count > 0)
            {
                return validSlots[Random.Range(0, validSlots.Count)];
            }
            // otherwise just return any completed slot
            else if (completedSlots.Count > 0)
            {
                return completedSlots[Random.Range(0, completedSlots.Count)];
            }
            else
            {
                completedSlots.Clear();
            }
        }

        return null;
    }

    /// <summary>
    /// Checks the four neighbours that lie inside the grid; any single empty one is enough.
    /// </summary>
    private bool HasEmptyAdjacent(MapLayoutSlot a_slot, MapLayout a_mapLayout)
    {
        Vector2 slotPosition = a_slot.GridPosition;

        if (slotPosition.y < a_mapLayout.GridHeight - 1 && PositionEmpty(slotPosition.x, slotPosition.y + 1, a_mapLayout)) // ^
        {
            return true;
        }
        if (slotPosition.x < a_mapLayout.GridWidth - 1 && PositionEmpty(slotPosition.x + 1, slotPosition.y, a_mapLayout)) // <
        {
            return true;
        }
        if (slotPosition.y > 0 && PositionEmpty(slotPosition.x, slotPosition.y - 1, a_mapLayout)) // v
        {
            return true;
        }
        if (slotPosition.x > 0 && PositionEmpty(slotPosition.x - 1, slotPosition.y, a_mapLayout)) // >
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A position counts as empty only if it has no slot and is not listed as blocking. Both are
    /// rounded first, so a blocking position of (2.4, 3.6) matches (2, 4).
    /// </summary>
    private bool PositionEmpty(float a_posX, float a_posY, MapLayout a_mapLayout)
    {
        MapLayoutSlot existingSlot = a_mapLayout.GetSlot(a_posX, a_posY);
        if(existingSlot != null)
        {
            return false;
        }

        if (m_targetBlockingPositions != null && m_targetBlockingPositions.value != null)
        {
            for (int i = 0; i < m_targetBlockingPositions.value.Count; i++)
            {
                var tempVec = m_targetBlockingPositions.value[i];

                if (Mathf.RoundToInt(tempVec.x) == Mathf.RoundToInt(a_posX) && Mathf.RoundToInt(tempVec.y) == Mathf.RoundToInt(a_posY))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private MapLayoutSlot FindTargetSlotSquash(MapLayoutSlot a_slot)
    {
        Map map = Map.Instance;
        MapLayout mapLayout = map.MapLayout;
        MapLayoutSlot currentSlot = map.LastSelectedSlot;

        List<MapLayoutSlot> validSlots = new List<MapLayoutSlot>();
        List<MapLayoutSlot> actionableSlots = new List<MapLayoutSlot>();

        // find valid actionable slots
        actionableSlots.AddRange(map.MapLayout.ActionableSlots.Where(s => s != a_slot && s != currentSlot));
        if (actionableSlots.Count > 0)
        {
            // Filter list down to valid slots
            List<MapLayoutSlot> validOptions = new List<MapLayoutSlot>();
            for (int i = 0; i < actionableSlots.Count; i++)
            {
                MapLayoutSlot slotOption = actionableSlots[i];
                // A slot is only squashed if it is unfinished and its top card is not already this
                // quest, so a quest never replaces a copy of itself.
                if (!slotOption.IsComplete && slotOption.TopCard.AssetGuid != m_questCardPrefab.AssetGuid)
                {
                    validOptions.Add(slotOption);
                }
            }

            // preferably use a slot within range
            validSlots.Clear();
            for (int i = validOptions.Count - 1; i >= 0; i--)
            {
                var slotOption = validOptions[i];
                int distToSlot = Map.Instance.FindActionablePath(a_slot.SimplePathNode, slotOption.SimplePathNode).Distance;
                if (distToSlot >= m_minDistance)
                {
                    if (m_maxDistance == 0 || distToSlot < m_maxDistance)
                    {
                        validSlots.Add(slotOption);
                    }
                }
            }

            // if we find a valid slot within bounds return it
            if (validSlots.Count > 0)
            {
                return validSlots[Random.Range(0, validSlots.Count)];
            }
            // otherwise just return any valid option
            else if (validOptions.Count > 0)
            {
                return validOptions[Random.Range(0, validOptions.Count)];
            }
            else
            {
                validOptions.Clear();
            }
        }

        return null;
    }

    private MapLayoutSlot CreateMapLayoutSlot(MapLayoutSlot randomSlot)
    {
        Map map = Map.Instance;
        MapLayout mapLayout = map.MapLayout;

        Vector2 gridPos = randomSlot.GridPosition;
        List<Vector2> possibleSpots = new List<Vector2>();
        possibleSpots.Add(new Vector2(0, 1));
        possibleSpots.Add(new Vector2(1, 0));
        possibleSpots.Add(new Vector2(0, -1));
        possibleSpots.Add(new Vector2(-1, 0));

        // Walked backwards so RemoveAt does not shift entries still to be visited.
        for (int i = possibleSpots.Count - 1; i >= 0; i--)
        {
            Vector2 testSlot = possibleSpots[i];
            var newSpot = new Vector2(gridPos.x + testSlot.x, gridPos.y + testSlot.y);
            // remove slots outside the map bounds
            if (newSpot.x < 0 || newSpot.y < 0 || newSpot.x >= mapLayout.GridWidth || newSpot.y >= mapLayout.GridHeight)
            {
                possibleSpots.RemoveAt(i);
                continue;
            }

            // remove filled slots
            if (!PositionEmpty(newSpot.x, newSpot.y, mapLayout))
            {
                possibleSpots.RemoveAt(i);
                continue;
            }
        }

        // possibleSpots is never empty here, because randomSlot passed HasEmptyAdjacent, which
        // uses the same bounds and the same PositionEmpty test.
        Vector2 chosenSpot = possibleSpots[Random.Range(0, possibleSpots.Count)];
        // Grid positions are floats; slots are created on whole cells.
        var posX = Mathf.RoundToInt(gridPos.x + chosenSpot.x);
        var posY = Mathf.RoundToInt(gridPos.y + chosenSpot.y);
        MapSlotData data = new MapSlotData();
        data.AllowedCategories = MapLayoutSlot.Category.Quest;
        return mapLayout.CreateSlot(posX, posY, data);
    }

    /// <summary>
    /// A task needs either a prefab or a blackboard quest card that is not none.
    /// </summary>
    public override string Validate()
    {
        var result = base.Validate();

        Card card = m_questCardPrefab.Resolve();

        // make sure we have a quest source
        if (card == null)
        {
            if (m_bbQuestCard == null || m_bbQuestCard.isNone)
            {
                return (this.node == null ? string.Empty : "Node " + this.node.ID) + ": '" + this.name + "' -> either 'Quest Card Prefab' or 'Quest Card' have to be set and not isNone!'";
            }
        }

        return result;
    }

    /// <summary>
    /// This allows the card viewer to show all cards referenced by this task. Without this method cards won't show up in the card viewer.
    /// </summary>
    public IEnumerable<Card> GetCards()
    {
        // Only the prefab is listed; a card from the blackboard is not known until runtime.
        Card card = m_questCardPrefab.Resolve();
        if (card != null)
        {
            yield return card;
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            // Collects keywords from every IKeywordOwner component on the prefab.
            Card card = m_questCardPrefab.Resolve();
            if (card != null)
            {
                foreach (IKeywordOwner keywordOwner in card.GetComponents<IKeywordOwner>())
                {
                    foreach (Keyword key in keywordOwner.Keywords)
                    {
                        yield return key;
                    }
                }
            }
        }
    }
}
