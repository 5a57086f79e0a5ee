/*
 * Drives encounter music. LoadMusic fetches a music config asynchronously by reference, and
 * StartTension plays its pre-combat set. StartCombatMusic picks a random combat set and, if that
 * set is combat music, starts a loop that maps the player's combo count to a tier and crossfades
 * between tiers after a delay. PostCombat plays the success set when asked and stops the tier
 * coroutines. The loaded config, the selected set, the last requested tier and the tier actually
 * playing persist across calls, and the requested tier can run ahead of the playing one while a
 * delayed switch waits.
 */
using UnityEngine;
using System.Collections;

public class EncounterMusicManager : MonoBehaviour, IGlobalSingleton
{
    [SerializeField, AssetBundleLink(typeof(EncounterMusicConfig), "shared_music")]
    private string m_combatDefault;
    [SerializeField, AssetBundleLink(typeof(EncounterMusicConfig), "shared_music")]
    private string m_trapDefault;
    [SerializeField] private float m_tierIncreaseFade;
    [SerializeField] private float m_tierDecreaseFade = 2.0f;
    [SerializeField] private float m_tierIncreaseDelay;
    [SerializeField] private float m_tierDecreaseDelay = 5.0f;

    private static EncounterMusicManager m_instance;

    /// <summary>
    /// Tier most recently requested by a switch; each frame's computed tier is compared with it to
    /// decide whether to start a new switch.
    /// </summary>
    int m_lastCombatTier;
    /// <summary>
    /// Tier last crossfaded to; it is the fade source and decides whether a switch uses the
    /// increase or decrease timings.
    /// </summary>
    int m_playingCombatTier;
    SoundSet m_selectedSoundSet;

    private string m_loadedMusicRef;
    private EncounterMusicConfig m_loadedMusic;
    private Coroutine m_loadRoutine;
    private Coroutine m_musicEscalation;
    private Coroutine m_switchTier;

    #region Properties
    public bool HasInstance { get { return m_instance != null; } }
    public static EncounterMusicManager Instance { get { return m_instance; } }

    public string TrapDefault { get { return m_trapDefault; } }
    public string CombatDefault { get { return m_combatDefault; } }
    #endregion

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Maps a combo count to tier 0 below 10, tier 1 for 10 to 19 and tier 2 from 20 up; for
    /// example 15 gives 1, and negative counts give 0.
    /// </summary>
    private static int GetFakeCombatTier(int a_combo)
    {
        if (a_combo < 10)
        {
            return 0;
        }

        if (a_combo < 20)
        {
            return 1;
        }

        return 2;
    }

    #region Coroutine
    public void LoadMusic(string a_musicRef, bool a_startTension = true)
    {
        // A repeat request for the reference already recorded skips loading and only restarts
        // tension if asked.
        if (string.Equals(m_loadedMusicRef, a_musicRef))
        {
            if (a_startTension)
            {
                StartTension();
            }

            return;
        }

        m_loadedMusicRef = a_musicRef;

        // A newer request cancels the pending load, so only the last requested config is stored in
        // m_loadedMusic.
        if (m_loadRoutine != null)
        {
            StopCoroutine(m_loadRoutine);
            m_loadRoutine = null;
        }

        m_loadRoutine = StartCoroutine(MusicLoadRoutine(a_musicRef, a_startTension));
    }

    private IEnumerator MusicLoadRoutine(string a_musicRef, bool a_startTension)
    {
        var loadHandle = AssetBundleManager.Instance.LoadAssetAsync<EncounterMusicConfig>(a_musicRef);
        // With a null handle nothing loads and tension is not started; if the asset comes back
        // null, the previous config stays in place when StartTension runs.
        if (loadHandle != null)
        {
            yield return loadHandle;

            var asset = loadHandle.GetAsset<EncounterMusicConfig>();
            if (asset != null)
            {
                asset.Init();
                m_loadedMusic = asset;
            }

            if (a_startTension)
            {
                StartTension();
            }
        }

        yield break;
    }
    #endregion

    #region Public
    public void StartTension()
    {
        MusicManager music = MusicManager.Instance;
        if (music && m_loadedMusic)
        {
            music.Replace(m_loadedMusic.Pre);
        }
    }

    public void StartCombatMusic()
    {
        MusicManager music = MusicManager.Instance;
        if (music && m_loadedMusic)
        {
            var sets = m_loadedMusic.SoundSets;

            // The integer overload of Random.Range excludes its maximum, so index falls in 0 to
            // Length-1.
            var index = UnityEngine.Random.Range(0, sets.Length);
            m_selectedSoundSet = sets[index];

            MusicManager.Instance.Replace(m_selectedSoundSet);
            // The tier loop runs only for sets flagged as combat music.
            if (m_selectedSoundSet.IsCombatMusic)
            {
                m_musicEscalation = StartCoroutine(UpdateMusicTier());
            }
        }
    }

    private IEnumerator UpdateMusicTier()
    {
        while (true)
        {
            MusicManager music = MusicManager.Instance;
            // Waits a frame while the music manager is missing or playing a different set, so tier
            // tracking pauses without ending.
            if (!music || music.CurrentMusic != m_selectedSoundSet)
            {
                yield return null;
                continue;
            }

            PlayerController player = PlayerController.Instance;
            if (!player)
            {
                yield return null;
                continue;
            }

            var combatTier = GetFakeCombatTier(player.Combat.ComboCounter);
            // Compares with the requested tier rather than the playing one, so a pending switch is
            // not restarted every frame.
            if (combatTier == m_lastCombatTier)
            {
                yield return null;
                continue;
            }

            // A new tier replaces any pending switch. For example, if combo rises from 9 to 12 and
            // then drops to 8 during the increase delay, the switch to 1 is cancelled. A switch to
            // 0 starts instead and exits at once, because 0 is still playing.
            if (m_switchTier != null)
            {
                StopCoroutine(m_switchTier);
            }

            m_switchTier = StartCoroutine(SwitchTier(combatTier));
            yield return null;
        }
    }

    private IEnumerator SwitchTier(int a_combatTier)
    {
        float delay = m_tierIncreaseDelay;
        float crossfadeTime = m_tierIncreaseFade;
        // Lower tiers use the decrease timings (5 s delay and 2 s fade by default); equal or
        // higher tiers use the increase timings.
        if (a_combatTier < m_playingCombatTier)
        {
            delay = m_tierDecreaseDelay;
            crossfadeTime = m_tierDecreaseFade;
        }

        int oldTier = m_playingCombatTier;
        int newTier = a_combatTier;
        // Recorded before the delay so the loop treats the request as handled while it waits.
        m_lastCombatTier = a_combatTier;

        if (oldTier == newTier)
        {
            yield break;
        }

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // Tier numbers go straight to the crossfade as source and target. m_playingCombatTier
        // changes only after this call, so a switch cancelled during its delay leaves it
        // unchanged.
        MusicManager.Instance.CurrentChannel.CrossFade(oldTier, newTier, crossfadeTime);
        m_playingCombatTier = newTier;
    }

    public void PostCombat(bool a_success)
    {
        MusicManager music = MusicManager.Instance;
        if (music && m_loadedMusic)
        {
			// Only a successful end replaces the music; otherwise the current music keeps playing.
			if(a_success) {
				music.Replace(m_loadedMusic.PostSuccess);
			}
        }

        if (m_musicEscalation != null)
        {
            StopCoroutine(m_musicEscalation);
            m_musicEscalation = null;
        }

        if (m_switchTier != null)
        {
            StopCoroutine(m_switchTier);
            m_switchTier = null;
            // A cancelled switch never played, so the requested tier falls back to the one still
            // playing.
            m_lastCombatTier = m_playingCombatTier;
        }
    }
    #endregion
}
