/*
 * Loads the active profile and the card table before moving to the start state. If no profile is
 * loaded it waits for a save slot choice. It then turns off achievements for modded slots, loads
 * mod assets, challenge sets and shards, and shows an update dialogue when required. Next it
 * assigns the table scene from any saved challenge, loads that scene, unloads start_scene, and
 * preloads campfire art and card templates. Each step yields until done, so they run strictly in
 * this order.
 */
using System.Collections;
using Fentera.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameState_Profile : GameState
{
    [SerializeField]
    private Dialogue m_profileUpdateDialoguePrefab;
    [SerializeField]
    private CustomisationHelper m_customisationHelper;

    /// <summary>
    /// Set only by the OnSlotSelected callback and polled once per frame while the slot selector is
    /// open.
    /// </summary>
    private bool m_saveSlotSelected;

    protected override void OnEnter()
    {        
        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
    }

    private IEnumerator Startup()
    {
	    // need to check before potentially creating a new profile on a slot select
        ProfileManager profileManager = ProfileManager.Instance;
        int numUsedSlots = ProfileUtils.GetUsedSlotCount(profileManager.ProfileCollection);
        Debug.LogFormat("{0} filled slots", numUsedSlots);

        if(ProfileManager.Instance.Profile == null)
        {
            UISaveSlotSelector.Instance.Init();
            m_saveSlotSelected = false;
            UISaveSlotSelector.Instance.ChooseSlot(OnSlotSelected, true);

            while (!m_saveSlotSelected)
            {
                yield return null;
            }

            // The profile is set from whichever slot the selector left in SaveSlot.
            profileManager.SetPlayerProfile(profileManager.SaveSlot);
        }

        if(ProfileManager.Instance.SaveSlotData.UsesMods)
        {
            AchievementManager achievements = AchievementManager.Instance;
            // Achievements are disabled only if an AchievementManager instance exists.
            if(achievements != null)
            {
                achievements.DisableAchievements();
            }
        }

        yield return StartCoroutine(AssetManager.Instance.LoadModAssets());

        ChallengeManager.Instance.PopulateChallengeSets();

        SaveData saveData = profileManager.Profile.SaveData;
        ShardManager.Instance.LoadShards(saveData);

        // Create Dialogue
        if(profileManager.CheckForUpdate())
        {
            // Startup blocks until the update dialogue closes.
            Dialogue profileUpdateDialogue = Dialogue.Show(m_profileUpdateDialoguePrefab);

            while(Dialogue.IsOpen(profileUpdateDialogue))
            {
                yield return null;
            }
        }

        if (ProfileManager.Instance.Profile.SaveData != null) {
            Debug.Log("[GameState_Profile] Existing Save Data");
            // The as cast gives null for a card that is not a ChallengeCard, in which case no
            // challenge scene is assigned.
            ChallengeCard challengeCard = CardManager.Instance.GetCardById(ProfileManager.Instance.Profile.SaveData.ChallengeCardData.Id) as ChallengeCard;
            if (challengeCard != null) {
                Debug.Log("[GameState_Profile] Challenge Card");
                if (CardTableLoader.Instance.SceneChangeRequired(challengeCard.ChallengePrefab.ChallengeSetup.CardTableScene)) {
                    // GameState_CardTable.OnEnter will handle calling SetScene to load the table
                    // prior to the unloadUnusedAssets call.
                    // Do nothing here.
                }

                Debug.Log("[GameState_Profile] Assigning Scene");
                CardTableLoader.Instance.AssignChallengeScene(challengeCard.ChallengePrefab);
            }
        }

        // start preload of the card table, which should already be ready
        if (!SceneManager.GetSceneByName(CardTableLoader.Instance.CardTableScene.SceneName).isLoaded) {
                Debug.Log("[GameState_Profile] Start Preloading Card Table: " + CardTableLoader.Instance.CardTableScene.SceneName);
            AssetBundleManager.Instance.LoadLevelAsync(CardTableLoader.Instance.CardTableScene.SceneReference, true, false);
        }

        yield return null;

        Debug.Log("Loading from slot " + profileManager.SaveSlot);

        yield return null;

        UnityEngine.SceneManagement.Scene cardTableScene = SceneManager.GetSceneByName(CardTableLoader.Instance.CardTableScene.SceneName);
        if(!(cardTableScene.IsValid() && cardTableScene.isLoaded))
        {
            Debug.Log("[GameState_Profile] Load Card Table: " + CardTableLoader.Instance.CardTableScene.SceneName);
            AssetBundleLoadOperation loadOp = AssetBundleManager.Instance.LoadLevelAsync(CardTableLoader.Instance.CardTableScene.SceneReference, true, true);
            ((AssetBundleLoadLevelOperation)loadOp).AllowSceneActivation = true;

            Debug.Log("[GameState_Profile] Wait for card scene load");
            AssetBundleManager.Instance.LogInProgressOperations();
            // The load operation is advanced by hand, yielding each of its Current values until
            // MoveNext reports it finished.
            while(loadOp.MoveNext())
            {
                yield return loadOp.Current;
            }
            Debug.Log("[GameState_Profile] Card scene load complete");
        }
        Debug.Log("[GameState_Profile] Card scene loaded");

        yield return null;

        // Unload the start scene
        AsyncOperation unloadOp = SceneManager.UnloadSceneAsync("start_scene");
        // start_scene is unloaded only after the card table scene is loaded, and Startup waits for
        // the unload to finish.
        while(!unloadOp.isDone)
        {
            yield return null;
        }

        yield return null;

        yield return StartCoroutine(CardManager.Instance.PreloadCampfireArt());

        yield return StartCoroutine(CardManager.Instance.Templates.PreloadCardTemplates());

        // Not sure why we need to change the hide spinner after spawning card template,
        // but it makes the game look better during loading.
        MenuManager.Instance.LoadSpinner.SetAutoHide(false);

        // Reached only after the table, art and templates are loaded.
        Game.Instance.SetActiveGameState<GameState_Start>();
    }

    private void OnSlotSelected()
    {
        m_saveSlotSelected = true;
    }
}
