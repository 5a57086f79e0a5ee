/*
 * When the card is an encounter card, loads that encounter's prefab from its asset bundle link,
 * creates it and runs its behaviour, ending the action only when the encounter reports completion.
 * Any other card ends the action immediately. Each page the encounter sets is answered with its
 * first option one frame later, so the encounter plays through with no player choice.
 */
using System.Collections;
using System.Collections.Generic;
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;

[Name("Process Encounter")]
[Category("Card")]
public class ProcessEncounterTask : ActionTaskCard
{
    #region fields

    /// <summary>
    /// Load handle filled by StartPrefabLoad and read for its Prefab once WaitForPrefabLoad
    /// finishes.
    /// </summary>
    private Encounter.PrefabLoad m_encounterPrefabLoad = new Encounter.PrefabLoad();

    #endregion

    #region Properties

    public override IEnumerable<string> IconNames { get { yield return "task_graph"; } }
    /// <summary>
    /// Shows "Process Card" when no override agent is set.
    /// </summary>
    protected override string info { get { string cardName = "Card"; if (OverrideAgent != null) cardName = OverrideAgent.ToString(); return string.Format("Process {0}", cardName); } }

    #endregion

    #region Public methods

    protected override void OnExecute()
    {
        var encounterCard = Card as EncounterCard;

        if (encounterCard != null)
        {
            StartCoroutine(ProcessEncounter(encounterCard));
        }
        else
        {
            EndAction();
        }
    }

    #endregion

    #region Encounter lifecycle

    private IEnumerator ProcessEncounter(EncounterCard a_encounterCard)
    {
        if (Encounter.StartPrefabLoad(a_encounterCard.EncounterAssetBundleLink, m_encounterPrefabLoad))
        {
            yield return StartCoroutine(Encounter.WaitForPrefabLoad(m_encounterPrefabLoad));

            var encounter = Instantiate(m_encounterPrefabLoad.Prefab);

            encounter.OnCurrentPageSet += UpdatePage;

            IEncounterSource encounterSource = NodeCanvas.Framework.Task.GetOwner<IEncounterSource>(ownerSystem);
            // The completion callback destroys this instance before ending the action.
            encounter.RunBehaviour(encounterSource, () => CompleteEncounter(encounter));
        }
        else
        {
            // A failed load start skips instantiation and ends the action.
            CompleteEncounter(null);
        }
    }

    private void UpdatePage(EncounterTree a_encounterTree, AnnouncementQueue a_announcementQueue, Page a_page)
    {
        StartCoroutine(UpdatePage(a_page));
    }

    private IEnumerator UpdatePage(Page a_page)
    {
        // Waits one frame so the option is chosen after the page-set callback returns.
        yield return null;

        a_page.ExecuteOption(0);
    }

    private void CompleteEncounter(Encounter a_encounter)
    {
        if (a_encounter != null)
            Destroy(a_encounter.gameObject);

        EndAction();
    }

    #endregion
}
