/*
 * Defines action tasks for the node graph, each ending its action through EndAction. The
 * customisation task records the player's appearance and passes screen settings, a target scene
 * and a companion provider to the customisation game state through static members. It waits for
 * that state's completion event, writes which appearance values changed back to blackboard flags,
 * and ends only once the card table reports the return to the map. The debug tasks end at once,
 * one after logging a formatted message. The deck tamper task cancels cards common to two card
 * sets, removes one set's cards from containers and adds the other set's through the deck
 * tamperer.
 */
using Fentera.Data;
using ParadoxNotion.Design;
using ProtoBuf;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NodeCanvas.Framework;

#region task_customisation
/// <summary>
/// Runs in two event phases: Setup records the starting values, publishes settings and enters
/// GameState_Customisation_In; HandleOnCustomisationComplete computes the changed flags and moves
/// to GameState_Map; DoOnReturnToMap unhooks the remaining handlers and ends the action.
/// </summary>
[Name("Customisation")]
public class CustomisationTask : ObservableTask
{
    /// <summary>
    /// The choose flags are copied one to one into CustomisationSettings in PrepareCustomisation
    /// and also decide which names the info summary lists.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_chooseGender;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_chooseOrigin;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_chooseStyle;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_chooseSigil;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_chooseColour;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_chooseWarpaint;
    /// <summary>
    /// Output flags: each is set after completion to whether that appearance value differs from the
    /// one recorded in Setup, and a null parameter is skipped.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_genderChanged;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_originChanged;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_styleChanged;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_sigilChanged;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_colourChanged;
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_warpaintChanged;
    /// <summary>
    /// When the link is null the info summary reports a random scene; otherwise Scene resolves it
    /// and PrepareCustomisation hands it to the customisation state as TargetScene.
    /// </summary>
    [SerializeField, HideInInspector]
    public SceneLink m_scene = new SceneLink();
    /// <summary>
    /// Starts as true, so the current companion is offered unless the flag is cleared.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_bringCurrentCompanion = new BBParameter<bool>(true);
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_extraCompanions = new BBParameter<List<CardLink>>();
    
    /// <summary>
    /// Recorded in Setup before the customisation state starts; the changed flags compare against
    /// these, so they hold meaningful values only after Setup has run.
    /// </summary>
    private PlayerGender mStartingGender;
    private PlayerEthnicity mStartingOrigin;
    private int mStartingStyle;
    private int mStartingSigil;
    private int mStartingColour;
    private int mStartingWarpaint;
    /// <summary>
    /// True when the profile had no ethnicity set at Setup; only then does RemoveDisguise act.
    /// </summary>
    private bool mIsFirstCustomisation;

    public CustomisationTask() { }

    public Scene Scene
    {
        get { return m_scene.Resolve(); }
    }

    protected override Menu Menu
    {
        get { return null; }
    }

    /// <summary>
    /// Editor summary, built by appending each chosen item with a trailing comma and trimming the
    /// last one; choosing gender and sigil yields "&lt;b&gt;Gender,Sigil&lt;/b&gt;" followed by the
    /// scene and companion lines.
    /// </summary>
    protected override string info
    {
        get
        {
            System.Text.StringBuilder infoBuilder = new System.Text.StringBuilder();
            infoBuilder.Append(base.info).Append('\n');
            infoBuilder.Append("<b>");
            if (m_chooseGender)
            {
                infoBuilder.Append("Gender,");
            }
            if (m_chooseOrigin)
            {
                infoBuilder.Append("Origin,");
            }
            if (m_chooseStyle)
            {
                infoBuilder.Append("Style,");
            }
            if (m_chooseSigil)
            {
                infoBuilder.Append("Sigil,");
            }
            if (m_chooseColour)
            {
                infoBuilder.Append("Colour,");
            }
            if (m_chooseWarpaint)
            {
                infoBuilder.Append("Warpaint,");
            }
            infoBuilder.Length = infoBuilder.Length - 1;
            infoBuilder.Append("</b>");
            if (m_scene.IsNull)
            {
                infoBuilder.Append("\n in <b>Random Scene</b>");
            }
            else
            {
                infoBuilder.Append("\n in <b>").Append(Scene.SceneName).Append("</b>");
            }
            infoBuilder.Append("\n\nwith ");
            if (m_bringCurrentCompanion)
            {
                infoBuilder.Append("current companion ");
            }
            // Extra companions are listed by name, or NULL for a link that resolves to nothing;
            // "and " joins them to the current companion only when that flag is set, and the last
            // comma is trimmed.
            if (m_extraCompanions.isNull == false && m_extraCompanions.value.Count > 0)
            {
                if (m_bringCurrentCompanion)
                {
                    infoBuilder.Append("and ");
                }
                var cards = m_extraCompanions.value.Resolve();
                foreach (var c in cards)
                {
                    infoBuilder.Append(c == null ? "NULL" : c.name).Append(",");
                }
                infoBuilder.Length -= 1;
            }
            // "no companions" is written only when neither the current companion nor any extra is
            // listed.
            if (m_bringCurrentCompanion == false)
            {
                if (m_extraCompanions.isNull || m_extraCompanions.value.Count == 0)
                {
                    infoBuilder.Append("no companions");
                }
            }
            return infoBuilder.ToString();
        }
    }

    public override ICameraProperties Camera
    {
        get { return CardCamera.Instance.MapCamera; }
    }

    /// <summary>
    /// Removing the completion handler keeps a disposed task from being called back when the
    /// customisation state finishes.
    /// </summary>
    public override void Dispose()
    {
        ClearAllEvents();
        base.Dispose();
    }

    private void ClearAllEvents()
    {
        GameState_Customisation_Out.OnComplete -= HandleOnCustomisationComplete;
    }

    /// <summary>
    /// Order matters: values are recorded before the player can edit them, and the completion
    /// handler is attached before the state switch so the completion event is not missed.
    /// </summary>
    protected override IEnumerator Setup()
    {
        // A profile without ethnicity set marks this as the player's first customisation.
        mIsFirstCustomisation = !ProfileManager.Instance.Profile.CustomisationData.EthnicitySet;
        mStartingGender = Player.Instance.Customisation.Gender;
        mStartingOrigin = Player.Instance.Customisation.Ethnicity;
        mStartingStyle = Player.Instance.Customisation.Style;
        mStartingSigil = Player.Instance.Customisation.Sigil;
        mStartingColour = Player.Instance.Customisation.Colour;
        mStartingWarpaint = Player.Instance.Customisation.Warpaint;

        PrepareCustomisation();

        GameState_Customisation_Out.OnComplete += HandleOnCustomisationComplete;
        yield return StartCoroutine(base.Setup());

        // The customisation state starts only after base setup finishes and reads the Settings,
        // Origin, TargetScene and GetCompanions values published in PrepareCustomisation.
        Game.Instance.SetActiveGameState<GameState_Customisation_In>();
    }

    /// <summary>
    /// On a first customisation, a helm whose card id matches the hood disguise is unequipped and
    /// discarded with no replacement, while matching disguise armour is unequipped, discarded and
    /// replaced by a newly created default armour card that is equipped.
    /// </summary>
    private void RemoveDisguise()
    {
        if( mIsFirstCustomisation == true )
        {
            // If the player equips a disguise while in the customisation view, then discard it and give them a default
            EquipmentCard currentHelm = Inventory.GetEquippedCard( Player.Instance.InventoryData, Equipment.EquipmentType.Helm );
            EquipmentCard currentArmour = Inventory.GetEquippedCard( Player.Instance.InventoryData, Equipment.EquipmentType.Armour );
            if( currentHelm != null && currentHelm.CardData.Id == CustomisationHelper.Instance.HoodDisguise.CardData.Id )
            {
                PlayerEquipment.Unequip( currentHelm, false, null, 0.5f );
                Card.Discard( currentHelm, null );
            }
            if( currentArmour != null && currentArmour.CardData.Id == CustomisationHelper.Instance.ArmorDisguise.CardData.Id )
            {
                PlayerEquipment.Unequip( currentArmour, false, null, 0.5f );
                Card.Discard( currentArmour, null );
                EquipmentCard defaultArmour = Card.Create( CustomisationHelper.Instance.DefaultArmor.CardData, DeckManager.Instance.InventoryContainer, false ) as EquipmentCard;
                PlayerEquipment.Equip( defaultArmour, null, 0.5f );
            }
        }
    }

    /// <summary>
    /// Removes disguises first, then compares current appearance with the recorded values, detaches
    /// itself so it runs once, and waits for the map return before ending the action.
    /// </summary>
    private void HandleOnCustomisationComplete()
    {
        RemoveDisguise();

        if (m_genderChanged != null)
        {
            m_genderChanged.value = (mStartingGender != Player.Instance.Customisation.Gender);
        }
        if (m_originChanged != null)
        {
            m_originChanged.value = (mStartingOrigin != Player.Instance.Customisation.Ethnicity);
        }
        if (m_styleChanged != null)
        {
            m_styleChanged.value = (mStartingStyle != Player.Instance.Customisation.Style);
        }
        if (m_sigilChanged != null)
        {
            m_sigilChanged.value = (mStartingSigil != Player.Instance.Customisation.Sigil);
        }
        if (m_colourChanged != null)
        {
            m_colourChanged.value = (mStartingColour != Player.Instance.Customisation.Colour);
        }
        if (m_warpaintChanged != null)
        {
            m_warpaintChanged.value = (mStartingWarpaint != Player.Instance.Customisation.Warpaint);
        }

        GameState_Customisation_Out.OnComplete -= HandleOnCustomisationComplete;
        CardTableManager.Instance.OnReturnToMap += DoOnReturnToMap;

        // move any cards in the out of action container back to the companion hand
        DeckManager deckManager = DeckManager.Instance;
        // Each pass deals one card from the out-of-action container to the companion hand
        // container, and the loop ends only once that container reports no cards.
        while (deckManager.PlayerOutOfActionContainer.Cards.Count > 0)
        {
            Card.Deal(deckManager.PlayerOutOfActionContainer, deckManager.PlayerCompanionHand.Container);
        } 

        Game.Instance.SetActiveGameState<GameState_Map>();
    }

    /// <summary>
    /// Detaches both handlers this task registered, so neither outlives it, then ends the action as
    /// successful.
    /// </summary>
    void DoOnReturnToMap()
    {
        CardTableManager.Instance.OnReturnToMap -= DoOnReturnToMap;
        GameState_Customisation_In.GetCompanions -= GetCompanions;
        EndAction(true);
    }

    /// <summary>
    /// Supplies the companions the customisation state offers: the current companion first, when
    /// enabled and present, then each extra that resolves to a CompanionCard; null links, other
    /// card types and reference duplicates are skipped, so a current companion also listed as an
    /// extra appears once, and the list may be empty.
    /// </summary>
    List<CompanionCard> GetCompanions()
    {
        List<CompanionCard> companions = new List<CompanionCard>();

        if (m_bringCurrentCompanion.value == true)
        {
            CompanionCard c = Player.Instance.CompanionCard;
            if (c != null)
            {
                companions.Add(c);
            }
        }
        if (m_extraCompanions.isNull == false)
        {
            var cards = m_extraCompanions.value.Resolve();
            foreach (var c in cards)
            {
                if (c != null)
                {

                    CompanionCard card = c as CompanionCard;
                    if (card != null && companions.ContainsRef(card) == false)
                    {
                        companions.Add(card);
                    }
                }
            }
        }
        
        return companions;
    }

    /// <summary>
    /// Publishes this task's configuration through static members of GameState_Customisation_In;
    /// the GetCompanions subscription added here is removed in DoOnReturnToMap.
    /// </summary>
    private void PrepareCustomisation()
    {
        GameState_Customisation_In.Settings = new UICustomisation.CustomisationSettings()
        {
            Gender = m_chooseGender.value,
            Origin = m_chooseOrigin.value,
            Style = m_chooseStyle.value,
            Sigil = m_chooseSigil.value,
            Colour = m_chooseColour.value,
            Warpaint = m_chooseWarpaint.value
        };

        GameState_Customisation_In.Origin = GameState_Customisation_In.CustomisationOrigin.CardTable;
        GameState_Customisation_In.GetCompanions += GetCompanions;
        GameState_Customisation_In.TargetScene = Scene;
    }
}
#endregion

#region task_debug
/// <summary>
/// Ends its action at once through OnContinue, showing the task_break icon in the editor.
/// </summary>
[Name("Debug Breakpoint")]
public class DebugBreakpointTask : ActionTask
{
    [SerializeField, HideInInspector]
    public string m_text;
    public DebugBreakpointTask() { }

    public override IEnumerable<string> IconNames { get { yield return "task_break"; } }

    protected override void OnExecute()
    {
        OnContinue();
    }

    void OnContinue() { EndAction(); }
}

/// <summary>
/// Formats m_log with the current parameter values, logs it prefixed with the owning system, and
/// ends at once.
/// </summary>
[Name("Debug Log")]
public class DebugLogTask : ActionTask
{
    [SerializeField, HideInInspector]
    public string m_log;
    [SerializeField, HideInInspector, IncludeParseVariables]
    public List<BBParameter> m_params = new List<BBParameter>();
    public DebugLogTask() { }

    StringLibrary StringLibrary
    {
        get { return (ownerSystem as IStringLibraryOwner).StringLibrary; }
    }

    public override IEnumerable<string> IconNames { get { yield return "task_debuglog"; } }

    /// <summary>
    /// The editor preview formats with each parameter's ToString rather than its value; a bad
    /// format string is caught and shown as a red Format Error, and an empty m_log shows only the
    /// title.
    /// </summary>
    protected override string info
    {
        get
        {
            string msg = "Debug Log";
            if (!string.IsNullOrEmpty(m_log))
            {
                object[] bbparams = new object[m_params.Count];
                for (int i = 0; i < m_params.Count; i++)
                {
                    bbparams[i] = m_params[i].ToString();
                }

                string s = string.Empty;
                try
                {
                    s = string.Format(m_log, bbparams);
                }
                catch (System.Exception)
                {
                    s = "<color=#ff0000>Format Error</color>";
                }
                msg += "\n<i>" + s + "</i>";
            }
            return msg;
        }
    }

    /// <summary>
    /// Null parameter values are logged as the text NULL, others pass through LocaliseParameter
    /// with the owner's string library; the owner is passed as log context when it is a Unity
    /// object.
    /// </summary>
    protected override void OnExecute()
    {
        object[] bbparams = new object[m_params.Count];
        for (int i = 0; i < m_params.Count; i++)
        {
            object val = m_params[i].value;
            if (val != null)
            {
                bbparams[i] = LocalisationManager.Instance.LocaliseParameter(val, StringLibrary);
            }
            else
            {
                bbparams[i] = "NULL";
            }
        }

        string outputFormat = "[DEBUG] (" + ownerSystem + "): ";
        Debug.Log(outputFormat + string.Format(m_log, bbparams), ownerSystem as UnityEngine.Object);
        EndAction();
    }
}
#endregion

#region Deck Tampers
/// <summary>
/// Cards present in both sets cancel out; the remaining removal cards are taken out of containers
/// at once, then the additions go through the deck tamperer, and the action ends when tampering
/// completes.
/// </summary>
[Name("Tamper with Deck (CardSets)")]
[Category("Card")]
public class DeckTamperCardSetTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<CardSetLink> m_addCardSet = new BBParameter<CardSetLink>();
    [SerializeField, HideInInspector]
    public BBParameter<CardSetLink> m_removeCardSet = new BBParameter<CardSetLink>();
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_hidden = new BBParameter<bool>();

    /// <summary>
    /// Set only when AddCards has cards to add; stays null otherwise, and OnTamperComplete then
    /// sorts no containers.
    /// </summary>
    DeckTamperer.TamperData m_tamperData;

    protected override string info
    {
        get
        {
            string msg = "Tamper Decks";
            // A set is listed only when its parameter is neither none nor null and its link is not
            // null.
            if (m_addCardSet.isNone == false && m_addCardSet.isNull == false && m_addCardSet.value.IsNull == false)
            {
                msg += "\nAdd " + m_addCardSet;
            }
            if (m_removeCardSet.isNone == false && m_removeCardSet.isNull == false && m_removeCardSet.value.IsNull == false)
            {
                msg += "\nRemove " + m_removeCardSet;
            }
            return msg;
        }
    }

    protected override void OnExecute()
    {
        // Both fields are cleared because they would otherwise keep state from an earlier run of
        // the same task.
        m_tamperData = null;
        m_removedFromContainers.Clear();

        List<Card> add = new List<Card>(); //not actually containing the card instly - need to create them :(
        List<Card> remove = new List<Card>();

        if (m_addCardSet.value != null)
        {
            CardSet cards = m_addCardSet.value.Resolve();
            if (cards != null)
            {
                add = new List<Card>(cards.Cards);
            }
        }

        if (m_removeCardSet.value != null)
        {
            CardSet cards = m_removeCardSet.value.Resolve();
            if (cards != null)
            {
                remove = new List<Card>(cards.Cards);
            }
        }

        // Remove overlap cards
        for (int i = add.Count - 1; i >= 0; i--)
        {
            // Pairs cancel one for one by IndexOf on the prefabs: add {A,B} and remove {B,C}
            // become add {A} and remove {C}. Walking add backwards keeps the remaining indices
            // valid after RemoveAt.
            Card card = add[i];
            int index = remove.IndexOf(card);

            if (index >= 0)
            {
                add.RemoveAt(i);
                remove.RemoveAt(index);
            }
        }

        // Removals finish before additions begin, and AddCards calls OnTamperComplete either
        // immediately or when the animated tamper finishes.
        RemoveCards(remove);
        AddCards(add, OnTamperComplete);
    }

    /// <summary>
    /// Each container a card was removed from, listed once, so each is repositioned only once per
    /// run.
    /// </summary>
    List<CardContainer> m_removedFromContainers = new List<CardContainer>();

    /// <summary>
    /// Sorts every container the tamper placed cards into before ending the action.
    /// </summary>
    void OnTamperComplete()
    {
        if (m_tamperData != null)
        {
            for (int i = 0; i < m_tamperData.UsedContainers.Count; i++)
            {
                CardContainer container = m_tamperData.UsedContainers[i];
                container.Sort();
            }
        }

        EndAction();
    }

    /// <summary>
    /// For each prefab, one matching card is removed from the card's default container or, failing
    /// that, its discard deck; a card found in neither is skipped without error.
    /// </summary>
    void RemoveCards(List<Card> a_cardPrefabs)
    {
        for (int i = a_cardPrefabs.Count - 1; i >= 0; i--)
        {
            Card card = a_cardPrefabs[i];

            // Check all the 'safe' containers
            CardContainer primaryContainer = DeckManager.Instance.GetDefaultContainer(card);
            if (TryRemoveCard(card, primaryContainer))
            {
                // something has changed or been removed from
                if (!m_removedFromContainers.Contains(primaryContainer))
                {
                    m_removedFromContainers.Add(primaryContainer);
                }
            }
            else
            {
                // if the card was not in the primary container, it may be in the discard deck
                CardContainer discardDeck = DeckManager.Instance.GetDiscardDeck(card);
                if (TryRemoveCard(card, discardDeck))
                {
                    // something has changed or been removed from
                    if (!m_removedFromContainers.Contains(discardDeck))
                    {
                        m_removedFromContainers.Add(discardDeck);
                    }
                }
            }            
        }

        for (int i = 0; i < m_removedFromContainers.Count; i++)
        {
            CardContainer container = m_removedFromContainers[i];
            container.RepositionCards(); // Need to reposition all cards incase of animation
        }
    }

    /// <summary>
    /// Matches by CardData.Id and scans from the end, so the last matching card is released from
    /// the container and its game object destroyed; only one card is removed per call.
    /// </summary>
    bool TryRemoveCard(Card a_cardPrefab, CardContainer a_container)
    {
        for( int i = a_container.Cards.Count - 1; i >= 0; i-- )
        {
            Card card = a_container.Cards[i];
            if( card.CardData.Id == a_cardPrefab.CardData.Id )
            {
                a_container.ReleaseCard( card );
                UnityEngine.Object.Destroy( card.gameObject );
                return true;
            }
        }

        return false;
    }

    //Tamper with the card list
    void AddCards(List<Card> a_cardPrefabs, System.Action a_callback)
    {
        if (a_cardPrefabs.Count > 0)
        {
            DeckTamperer manager = CardTableManager.Instance.DeckTamperer;

            m_tamperData = new DeckTamperer.TamperData 
            { 
                GetTargetContainer = DeckManager.Instance.GetDefaultContainer
            };

            for (int i = 0; i < a_cardPrefabs.Count; i++)
            {
                Card prefab = a_cardPrefabs[i];
                Card card = Card.Create(prefab,manager.DeckChangesDeck);
                m_tamperData.Cards.Add(card);
            }

            manager.EnqueueTamperData(m_tamperData);
            if (m_hidden.value == true)
            {
                manager.TamperInstant();
                a_callback();
            }
            else
            {
                StartCoroutine( manager.Tamper(true, DeckTamperer.TamperType.Default, a_callback) );
            }
        }
        else
        {
            a_callback();
        }
    }
}

#endregion
