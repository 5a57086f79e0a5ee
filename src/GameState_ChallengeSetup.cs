/*
 * Runs the setup steps for the current challenge and then hands control to the map state. On
 * entry, it either jumps straight to the map, or it loads the challenge's card table scene and
 * then runs the deal step and an optional intro in sequence. When a scene load is started,
 * OnSetupComplete is passed to the loader and is also called at the end of the intro step. The
 * mComplete flag lets only the second of those calls advance to the map.
 */
using System.Collections;
using UnityEngine;

public class GameState_ChallengeSetup : GameState
{
    /// <summary>
    /// While true, OnEnter always takes the full setup path; Setup_2_Deal starts the restart fade
    /// and clears it.
    /// </summary>
    public static bool m_restart;

    private IntroCutscene m_introCutscene;
    private bool mComplete;

    protected override void OnEnter()
    {
        Debug.Log("[ChallengeSetup] OnEnter");

        if (IsDefaultChallengeSetup() == true)
        {
            OnReady();
        }
        else
        {
            Setup_1_Level();
        }
    }

    protected override void OnExit()
    {
        Debug.Log("[ChallengeSetup] OnExit");
        // Removes cameras added during setup, such as the map camera added when the deal is
        // skipped.
        CardCamera.Instance.RemoveAll();
    }

    private bool IsDefaultChallengeSetup()
    {
        // This is true only when not restarting, a scene change is reported as needed, and a deal
        // is wanted; that case goes straight to the map without loading here.
        return (m_restart == false && CardTableLoader.Instance.SceneChangeRequired(Challenge.Instance.ChallengeSetup.CardTableScene) == true && Challenge.Instance.ChallengeSetup.NoDeal == false);
    }

    private void OnReady()
    {
        Debug.Log("[ChallengeSetup] Ready");
        Game.Instance.SetActiveGameState<GameState_Map>();
    }

    private void Setup_1_Level()
    {
        Debug.Log("[ChallengeSetup] 1 - Level");

        if (CardTableLoader.Instance.SceneChangeRequired(Challenge.Instance.ChallengeSetup.CardTableScene) == true)
        {
            Debug.Log("[ChallengeSetup] 1 - Level | Load Level");
            // The flag is false, so OnSetupComplete must be reached twice before moving on: once
            // from the loader callback and once from the intro step.
            mComplete = false;
            StartCoroutine(CardTableLoader.Instance.SetScene(Challenge.Instance.ChallengeSetup.CardTableScene, Setup_2_Deal(), OnSetupComplete));
        }
        else
        {
            Debug.Log("[ChallengeSetup] 1 - Level | Continue");
            // No load is pending, so the first OnSetupComplete call proceeds directly to the map.
            mComplete = true;
            StartCoroutine(Setup_2_Deal());
        }
    }

    private IEnumerator Setup_2_Deal()
    {
        Debug.Log("[ChallengeSetup] 2 - Deal");

        CardTableChallengeProps.Instance.CreateProps();

        if (Challenge.Instance.ChallengeSetup.NoDeal == true)
        {
            Debug.Log("[ChallengeSetup] 2 - Deal | NoDeal");
            GameState_Map.QuickDeal = true;

            DeckBuilder.Instance.QuickChallengeStart();
            GameState_Map.MAP_TRANSITION = GameState_Map.MapCameraTransition.Quick;
            CardCamera.Instance.Add(CardCamera.Instance.MapCamera, 0.0f);

            Encounter.DungeonEncounterHistory.Clear();
            Encounter.LevelEncounterHistory.Clear();

            foreach (CardContainer container in DeckManager.Instance.TableDecks)
            {
                container.Clear();
            }

            yield return StartCoroutine(CardTableManager.Instance.SilentDungeonSetup(null));

            DeckManager.Instance.ShowPlayerHand(false, false);
            DeckManager.Instance.StatHand.RefreshStatHand();
            DeckManager.Instance.HideDecksAndSpreads(false);
        }
        else
        {
            GameState_Map.MAP_TRANSITION = GameState_Map.MapCameraTransition.DealSequence;
        }

        if (m_restart == true)
        {
            UI3D.Instance.UICameraFade.FadeOut(2.0f);
            m_restart = false;
        }

        Debug.Log("[ChallengeSetup] 2 - Deal | Continue");

        yield return StartCoroutine(Setup_3_Intro());
    }

    private IEnumerator Setup_3_Intro()
    {
        Debug.Log("[ChallengeSetup] 3 - Intro");

        // The intro plays only when the challenge has one and either the cheat forces it or
        // TimesAttempted is at most 1; for example, a value of 2 without the cheat goes straight
        // to OnSetupComplete.
        if ((DebugMenu_Cheats.ForceChallengeIntroductions == true && Challenge.Instance.ChallengeSetup.HasIntro == true) ||
            (Challenge.Instance.ChallengeSetup.HasIntro == true && Challenge.Instance.Data.TimesAttempted <= 1))
        {
            m_introCutscene = ObjectUtils.Instantiate(Challenge.Instance.ChallengeSetup.Intro, transform, true);

            yield return StartCoroutine(DoIntro());
        }
        else
        {
            OnSetupComplete();
        }
    }

    private IEnumerator DoIntro()
    {
        yield return StartCoroutine(m_introCutscene.PreIntro());
        yield return StartCoroutine(m_introCutscene.Play());
        yield return StartCoroutine(m_introCutscene.PostIntro());

        ObjectUtils.Destroy(m_introCutscene.gameObject);

        OnSetupComplete();
    }

    private void OnSetupComplete()
    {
        Debug.Log("[ChallengeSetup] 3 - Setup Complete");

        if (mComplete == false)
        {
            Debug.Log("[ChallengeSetup] 3 - Setup Complete | Waiting");
            mComplete = true;
        }
        else
        {
            Debug.Log("[ChallengeSetup] 3 - Setup Complete | Continue");
            OnReady();
        }
    }

    private IEnumerator PlayIntro()
    {
        yield return null;
        OnReady();
    }
}
