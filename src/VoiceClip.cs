/*
 * Each component holds a list of voice-line entries that point into asset bundles, and it decides
 * when the shared Voice player should play one of them. Evaluate checks this clip's priority
 * against the clip Voice is playing and the clip it has queued, then applies the per-scope limit
 * and the play frequency. When a play is accepted, it advances m_index, saves it to the profile
 * under Id, and hands the clip to Voice.Play or Voice.Queue. The Play coroutine picks the entry at
 * m_index minus one, or wraps through the replayable entries once the list is used up. It then
 * loads that entry's VoiceClipTriggers asset, plays its audio, starts triggers and subtitles, and
 * waits for the audio to end. Stop cuts all of this short.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class VoiceClip : MonoBehaviour, IVoiceClip, ISerializationCallbackReceiver
{
    /// <summary>
    /// Shared by every clip and read by Clip.Load each time it runs, so a change applies to later
    /// loads only.
    /// </summary>
    public static Fentera.Settings.Models.VoiceOverLanguage Language { get; set; }

    /// <summary>
    /// Reads whichever source Audio resolves to, which can be the shared Voice source that other
    /// clips also use.
    /// </summary>
    public bool IsPlaying { get { return Audio.isPlaying; } }
    [Serializable]
    public class Clip
    {
        public bool CanReplay;

        [AssetBundleLink(typeof(VoiceClipTriggers), "voice", true)]
        public string Data;

        /// <summary>
        /// Gives only the asset-name part of Data, with no language adjustment.
        /// </summary>
        public string Path
        {
            get
            {
                string bundleName;
                string assetName;
                AssetBundleManager.RefToBundleAndAsset(Data, out bundleName, out assetName);
                return assetName;
            }
        }

        public AssetBundleLoadAssetOperation Load()
        {
            string bundleName;
            string assetName;
            AssetBundleManager.RefToBundleAndAsset(Data, out bundleName, out assetName);

            // For Chinese Simplified, the bundle name gets a "_zh" suffix, and every
            // "VoiceClipTriggers" in the asset name becomes "VoiceClipTriggers_zh".
            if (Language == Fentera.Settings.Models.VoiceOverLanguage.ChineseSimplified)
            {
                bundleName += "_zh";
                assetName = assetName.Replace("VoiceClipTriggers", "VoiceClipTriggers_zh");
            }

            
            return AssetBundleManager.Instance.LoadAssetAsync<VoiceClipTriggers>(bundleName, assetName);
        }
    }

    /// <summary>
    /// Declaration order is the rank: Evaluate compares these values with &lt;.
    /// </summary>
    public enum Priority
    {
        Optional,
        Important,
        Compulsory,
        Immediate,
    }

    public enum Scope
    {
        Global,
        Dungeon,
        Level,
    }

    [SerializeField]
    private Clip[] m_clips;

    [SerializeField]
    [HideInInspector]
    string m_id;

    [SerializeField]
    Scope m_scope;

    /// <summary>
    /// Number of accepted plays allowed per dungeon or level id; CheckScope compares it against the
    /// play count divided by m_playFrequency.
    /// </summary>
    [SerializeField]
    int m_scopeLimit = 1;

    /// <summary>
    /// Only every Nth accepted evaluation actually plays. The value is used as a divisor and as a
    /// modulus, so it must be at least 1.
    /// </summary>
    [SerializeField]
    int m_playFrequency = 1;

    [SerializeField]
    Priority m_priority;

    [SerializeField]
    float m_delay = 0.0f;

    /// <summary>
    /// Built lazily by Id and kept for the component's lifetime.
    /// </summary>
    string m_cachedId;
    /// <summary>
    /// m_scopeId is the last scope id CheckScope saw, m_playCount counts accepted evaluations since
    /// that id changed, and m_index counts entries consumed and is persisted through the profile.
    /// </summary>
    uint m_scopeId;
    int m_playCount;
    int m_index;
    VoiceClipTriggers m_currentClip;
    AudioSource m_localAudioSource;
    AudioSource m_overrideAudioSource;

    /// <summary>
    /// Precedence is the override source, then the VoiceGroup source found in Start, then the
    /// shared Voice source.
    /// </summary>
    public AudioSource Audio { get { return m_overrideAudioSource != null ? m_overrideAudioSource : m_localAudioSource != null ? m_localAudioSource : Voice.Instance.Source; } }
    public AudioSource OverrideAudio { set { m_overrideAudioSource = value; } }
    public Priority ClipPriority { get { return m_priority; } }

    public float Delay
    {
        get { return m_delay; }
        set { m_delay = value; }
    }

    public string Id
    {
        get
        {
            // The result is cached once computed, so a Card or ChallengeTier added later is not
            // reflected. While m_id is empty, the lookup is retried on every read. The suffixes
            // give components that share an m_id different profile keys.
            if (string.IsNullOrEmpty(m_cachedId) && !string.IsNullOrEmpty(m_id))
            {
                m_cachedId = m_id;
                Card card = GetComponent<Card>();
                if (card != null)
                {
                    m_cachedId += ":Card:" + card.AssetId;
                }

                ChallengeTier challengeTier = GetComponent<ChallengeTier>();
                if (challengeTier != null)
                {
                    ChallengeSet challengeSet;
                    int challengeTierIndex;
                    if (ChallengeSet.FindChallengeSetAndTierIndex(challengeTier, out challengeSet, out challengeTierIndex))
                    {
                        m_cachedId += ":ChallengeTier:" + challengeSet.AssetId + "," + challengeTierIndex;
                    }
                    else
                    {
                        m_cachedId += ":ChallengeTier:<unknown>";
                    }
                }
            }
            return m_cachedId;
        }
    }

    public float TimeLeft
    {
        get
        {
            AudioSource source = Audio;
            AudioClip clip = source.clip;
            // Example: a clip 4.0 s long at time 1.5 leaves 2.5; with no clip assigned the result
            // is 0.
            return clip != null ? (clip.length - source.time) : 0;
        }
    }

    public Clip[] Clips
    {
        get { return m_clips; }
        set { m_clips = value; }
    }

    void Awake()
    {
        // When Voice.Add reports failure, or no id has been serialized, a fresh GUID replaces
        // m_id.
        bool success = Voice.Add(this);
        if (!success || string.IsNullOrEmpty(m_id))
        {
            Debug.Log("voice clip id regenerated: " + name, this);
            GenerateId();
        }
    }

    void Start()
    {
        // Runs after Awake, so Audio falls back to the shared Voice source until this lookup has
        // happened.
        if (transform.parent != null)
        {
            FindLocalAudioSource(transform.parent);
        }
    }

    void OnDestroy()
    {
        Voice.Remove(this);
    }

    /// <summary>
    /// Editor reset gives a newly added component an id, keeping any existing one.
    /// </summary>
    void Reset()
    {
        if (string.IsNullOrEmpty(m_id))
        {
            GenerateId();
        }
    }

    void GenerateId()
    {
        m_id = Guid.NewGuid().ToString();
    }

    public void Evaluate()
    {
        Voice voice = Voice.Instance;
        // A clip that is already playing never re-triggers itself.
        if (voice.CurrentClip == this)
        {
            return;
        }

        // Once every entry has been used and none can replay, the clip is finished for good.
        if (m_index >= m_clips.Length)
        {
            if (!m_clips.Any(c => c.CanReplay))
            {
                return;
            }
        }

        bool queue = false;
        bool play = false;

        // Optional plays only when nothing is current and never queues. Important also queues when
        // the queued slot is empty or lower, or holds an Important clip whose ActiveQueueFrame is
        // not this frame. Compulsory does the same and also replaces a current Optional clip.
        // Immediate plays unless an Immediate clip is current with ActivePlayFrame equal to this
        // frame.
        switch (m_priority)
        {
            case Priority.Optional:
                if (voice.CurrentClip == null)
                {
                    play = true;
                }
                break;

            case Priority.Important:
                if (voice.CurrentClip == null)
                {
                    play = true;
                }
                else if (voice.QueuedClip == null || voice.QueuedClip.ClipPriority < Priority.Important
                      || voice.QueuedClip.ClipPriority == Priority.Important && voice.ActiveQueueFrame != Time.frameCount)
                {
                    queue = true;
                }
                break;

            case Priority.Compulsory:
                if (voice.CurrentClip == null || voice.CurrentClip.ClipPriority == Priority.Optional)
                {
                    play = true;
                }
                else if (voice.QueuedClip == null || voice.QueuedClip.ClipPriority < Priority.Compulsory
                      || voice.QueuedClip.ClipPriority == Priority.Compulsory && voice.ActiveQueueFrame != Time.frameCount)
                {
                    queue = true;
                }
                break;

            case Priority.Immediate:
                if (voice.CurrentClip == null || voice.CurrentClip.ClipPriority != Priority.Immediate || voice.ActivePlayFrame != Time.frameCount)
                {
                    play = true;
                }
                break;

            default:
                throw new NotSupportedException();
        }

        // The scope and frequency gates run only after a play or queue was chosen. Global scope
        // skips CheckScope.
        if (play || queue)
        {
            switch (m_scope)
            {
                case Scope.Dungeon:
                    if (!CheckScope(voice.DungeonId))
                    {
                        return;
                    }
                    break;

                case Scope.Level:
                    if (!CheckScope(voice.LevelId))
                    {
                        return;
                    }
                    break;
            }

            // The post-increment counts every gated attempt. With a frequency of 3, counts 0, 3
            // and 6 pass, while 1, 2, 4 and 5 return without playing.
            if ((m_playCount++ % m_playFrequency) != 0)
            {
                return;
            }
            
            // The index is advanced and saved before Voice plays or queues the clip, so a queued
            // clip has already consumed its entry.
            ++m_index;
            SaveToProfile();
        }

        if (play)
        {
            voice.Play(this);
        }
        else if (queue)
        {
            voice.Queue(this);
        }
    }

    public IEnumerator Play()
    {
        Clip clip = null;
        
        // Evaluate increments m_index before handing off, so the entry to play is the previous
        // index. A zero index, as before any Evaluate, is clamped to the first entry.
        int index = m_index - 1;
        if (index < 0)
        {
            index = 0;
        }

        if (index < m_clips.Length)
        {
            clip = m_clips[index];
        }
        else
        {
            // Past the end, indexing cycles through the replayable entries only. Example: with 3
            // entries where 0 and 2 can replay, m_index 5 gives 4, then 1, then 1 % 2 = 1, which
            // is entry 2. Evaluate only advances past the end when some entry can replay.
            index -= m_clips.Length;
            var replayableClips = m_clips.Where(c => c.CanReplay);

            index = index % replayableClips.Count();
            clip = replayableClips.ElementAt(index);
        }

        // The source is captured before the load wait, so an OverrideAudio set during loading does
        // not redirect this clip.
        AudioSource source = Audio;

        AssetBundleLoadAssetOperation operation = clip.Load();
        if (operation != null)
        {
            yield return operation;
            
            m_currentClip = operation.GetAsset<VoiceClipTriggers>();
            // A load that yields no asset ends the coroutine with nothing played.
            if (m_currentClip == null)
            {
                yield break;
            }

            source.clip = m_currentClip.Audio;
            source.Play();

            if (m_currentClip.Triggers.Length > 0)
            {
                Voice.Instance.ProcessTriggers(m_currentClip, source);
            }

            var uiManager = UIManager.Instance;
            // Subtitles need a UIManager with ShowSubs enabled, a UI2D instance and a subtitle
            // that has a key.
            if (uiManager && uiManager.ShowSubs && UI2D.Instance && m_currentClip.Subtitle != null && m_currentClip.Subtitle.HasKey)
            {
                UI2D.Instance.Subtitle.Show(m_currentClip.Subtitle, m_currentClip.StringLibrary, source);
            }

            // TimeLeft is read right after Play starts, so the coroutine finishes about when the
            // audio ends.
            yield return new WaitForSeconds(TimeLeft);
        }
    }

    public void Stop()
    {
        Audio.Stop();

        // Ends any coroutine started on this component, including a running Play. The subtitle is
        // hidden whether or not this clip showed it.
        StopAllCoroutines();

        UI2D ui2D = UI2D.Instance;
        if (ui2D != null)
        {
            ui2D.Subtitle.Hide();
        }

        if (m_currentClip != null)
        {
            // Only clips that carried triggers send the dealer back to a random idle, and only
            // while it is in an Idle sub-tag.
            if (m_currentClip.Triggers.Length > 0)
            {
                Dealer dealer = Dealer.Instance;
                if (dealer && dealer.IsInSubTag("Idle"))
                {
                    dealer.PlayAnimation("Idle_Random");
                }
            }

            m_currentClip = null;
        }
    }

    public void LoadFromProfile()
    {
        Fentera.Data.VoiceClipData data;
        // Leaves m_index unchanged when the profile has no entry for Id. The key depends on m_id,
        // so that must already be set.
        if (ProfileManager.Instance.Profile.VoiceClipData.TryGetValue(Id, out data))
        {
            m_index = data.Index;
        }
    }

    void SaveToProfile()
    {
        Fentera.Data.VoiceClipData data = null;
        // The first save creates the profile entry keyed by Id. Later saves only update its Index.
        if (!ProfileManager.Instance.Profile.VoiceClipData.TryGetValue(Id, out data))
        {
            data = new Fentera.Data.VoiceClipData()
            {
                ClipId = Id,
            };
            ProfileManager.Instance.Profile.VoiceClipData.Add(Id, data);
        }

        data.Index = m_index;
    }

    bool CheckScope(uint scopeId)
    {
        // A new dungeon or level id restarts the play count, so the limit applies per scope
        // instance.
        if (scopeId != m_scopeId)
        {
            m_playCount = 0;
            m_scopeId = scopeId;
        }

        // Example: with a frequency of 2 and a limit of 1, counts 0 and 1 pass this check (count
        // 0), while count 2 gives 1, which fails. That allows one real play per scope.
        int count = m_playCount / m_playFrequency;
        bool result = (count < m_scopeLimit);
        
        return result;
    }

    /// <summary>
    /// Walks up through consecutive VoiceGroup parents, each overwriting m_localAudioSource, so the
    /// outermost group in the chain wins. The walk stops at the first parent without a VoiceGroup.
    /// </summary>
    void FindLocalAudioSource(Transform parent)
    {
        VoiceGroup voiceGroup = parent.GetComponent<VoiceGroup>();
        if (voiceGroup != null)
        {
            m_localAudioSource = voiceGroup.GetComponent<AudioSource>();
            if (parent.parent != null) FindLocalAudioSource(parent.parent);
        }
    }

    Transform IVoiceClip.transform { get { return transform; } }

    public void OnAfterDeserialize() { }
    public void OnBeforeSerialize() { }
}
