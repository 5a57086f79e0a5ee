/*
 * Describes one shard kind as a component: its id, title, shards needed per token, appearance,
 * card traits, effects and activation voice clip. Rewards come from the TokenOwner components on
 * the same object. CurrentProgress reduces the profile's accumulated shard count modulo
 * ShardsPerToken. The Blackboard getter binds that value and ShardsPerToken as blackboard
 * variables when it finds its reference unset. ShardTypeLink resolves shard references through the
 * asset manager's shard library.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using NodeCanvas.Framework;

[RequireComponent(typeof(LocalStringLibrary), typeof(Blackboard))]
public class ShardType : MonoBehaviour, IAsset, ISerializationCallbackReceiver, IStringLibraryOwner, IVoiceClipOwner
{
    [SerializeField] private string m_id;
    [SerializeField] private StringLink m_title;
    [SerializeField, HideInInspector] private string m_assetGuid;
    [SerializeField, HideInInspector] private bool m_hideInGame = false;
    [SerializeField] private int m_shardsPerToken;
    [SerializeField] private TokenAppearance m_shardAppearance;
    [SerializeField] private Card.CardTrait m_trait;
    [SerializeField] private Card.CardTrait m_equipmentTrait;
    [SerializeField] private Blackboard m_blackboard;
    [SerializeField] private EffectSet m_effectSet;
    [SerializeField] private VoiceClip m_shardActivateVoiceClip;
    // Editor Assets
    [SerializeField] private bool m_assetVisible;

    private LocalStringLibrary m_stringLibrary;

    // Custom Data For Showing Code
    [HideInInspector, SerializeField] private Dictionary<int, string> m_editorContentsLabels = new Dictionary<int, string>();


    public bool HideInGame { get { return m_hideInGame; } }
    public int ShardsPerToken { get { return m_shardsPerToken; } }
    public int CurrentProgress
    {
        get
        {
            // With no profile, progress is 0. Otherwise the remainder is progress toward the next
            // token; for example, 23 accumulated at 10 per token gives 3. An int modulo by a
            // ShardsPerToken of 0 throws DivideByZeroException.
            if (ProfileManager.Instance.Profile != null)
            {
                int accumulatedProgress = ShardManager.CurrentProgress(Id, ProfileManager.Instance.Profile);
                return accumulatedProgress % ShardsPerToken;
            }
            return 0;
        }
    }

    public string Id
    {
        get { return m_id; }
        set { m_id = value; }
    }
    public Card.CardTrait Trait
    {
        get { return m_trait; }
    }
    public Card.CardTrait EquipmentTrait
    {
        get { return m_equipmentTrait; }
    }


    #region Editor
    public Dictionary<int, string> EditorContentsLabels
    {
        get { return m_editorContentsLabels; }
    }
    #endregion

    #region Scripting

    public EffectSet EffectSet { get { return m_effectSet; } }
    public VoiceClip ShardActivateVoiceClip { get { return m_shardActivateVoiceClip; } }

    public Blackboard Blackboard
    {
        get
        {
            // Binds are set up only on this path, when the serialized reference is unset; a
            // blackboard already assigned in the inspector is returned without calling
            // SetupPropertyBinds here.
            if (m_blackboard == null)
            {
                m_blackboard = GetComponent<Blackboard>();
                SetupPropertyBinds();
            }

            return m_blackboard;
        }
    }
    public TokenOwner[] Rewards
    {
        // Builds a new array from the object's TokenOwner components, in component order, on every
        // access.
        get { return GetComponents<TokenOwner>(); }
    }
    public TokenAppearance ShardAppearance
    {
        get { return m_shardAppearance; }
    }
    public ShardType ShardInstance
    {
        // Resolves through ShardManager by Id rather than returning this object.
        get { return ShardManager.Instance.GetShardType(Id); }
    }

    public IEnumerable<Card> AllRewardCards
    {
        get
        {
            foreach (TokenOwner owner in Rewards)
            {
                // Cards are produced lazily, owner by owner, in component order.
                foreach (Card card in owner.GetRewardCards())
                    yield return card;
            }
        }
    }

    public IEnumerable<Card.CardTrait> CardTraits
    {
        get
        {
            // Unassigned traits are skipped, so the sequence holds zero, one or two traits.
            if (m_trait != null)
                yield return m_trait;

            if (m_equipmentTrait != null)
                yield return m_equipmentTrait;
        }
    }
    #endregion

    #region IAsset Implementation
    public string AssetId
    {
        get { return m_id; }
        set { m_id = value; }
    }
    public string AssetGuid { get { return m_assetGuid; } }
    public void NewItem() { }
    #endregion

    #region Editor API
    /// <summary>
    /// Matches by Unity object equality and returns the position within Rewards, or -1 when the
    /// owner is not on this object.
    /// </summary>
    public int FindRewardIndex(TokenOwner a_owner)
    {
        for (int i = 0; i < Rewards.Length; ++i)
        {
            if (Rewards[i] == a_owner)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the matching component itself, or null when it is not one of this object's rewards.
    /// </summary>
    public TokenOwner GetOwnerPrefab(TokenOwner a_owner)
    {
        foreach (TokenOwner owner in Rewards)
        {
            if (owner == a_owner)
            {
                return owner;
            }
        }

        return null;
    }
    #endregion

    public void UpdateBBFields()
    {
        // Copies this object's fields into the blackboard first, then each trait's.
        BBParameter.SetBBFields(this, Blackboard);
        Card.CardTrait.UpdateBBFields(m_trait, Blackboard, gameObject);
        Card.CardTrait.UpdateBBFields(m_equipmentTrait, Blackboard, gameObject);
    }

    private void SetupPropertyBinds()
    {
        // Each variable is bound to a property of this type, looked up by name through reflection,
        // so renaming CurrentProgress or ShardsPerToken makes GetProperty return null.
        Variable currentProgressValue = Blackboard.AddVariable("CurrentProgress", typeof(int));
        currentProgressValue.BindProperty(typeof(ShardType).GetProperty("CurrentProgress"));

        Variable shardPerTokenValue = Blackboard.AddVariable("ShardsPerToken", typeof(int));
        shardPerTokenValue.BindProperty(typeof(ShardType).GetProperty("ShardsPerToken"));
    }

    #region Traits
    public Card.CardTrait GetTraitForCard(Card a_card)
    {
        // Equipment cards, including subclasses of EquipmentCard, get the equipment trait; all
        // other cards get the general trait.
        if (a_card is EquipmentCard)
        {
            return EquipmentTrait;
        }

        return this.Trait;
    }
    #endregion


    #region ISerializationCallbackReceiver Implementation
    public void OnAfterDeserialize() { }
    public void OnBeforeSerialize() { }
    #endregion

    #region IStringLibraryOwner Implementation
    public StringLibrary StringLibrary
    {
        get
        {
            // Looked up once and cached on first access.
            if (m_stringLibrary == null)
            {
                m_stringLibrary = GetComponent<LocalStringLibrary>();
            }

            return m_stringLibrary;
        }
    }
    #endregion

    #region IVoiceClipOwner Implementation
    public virtual IEnumerable<IVoiceClip> VoiceClips
    {
        get
        {
            // Yields the activation clip even when it is unassigned.
            yield return m_shardActivateVoiceClip;
        }
    }
    #endregion
}

[Serializable]
public class ShardTypeLink : AssetLink<ShardType>
{
    public ShardTypeLink() : base()
    { }

    public ShardTypeLink(ShardType a_shardType)
    {
        // Points the new link at the given shard through the base class Set.
        Set(a_shardType);
    }


    /// <summary>
    /// The generic type of the item this link refers to
    /// </summary>
    /// <value>The type.</value>
    public override System.Type Type
    {
        get { return typeof(ShardType); }
    }

    public override IAssetQuery<ShardType> AssetLibrary
    {
        // Links resolve against the shard type library held by AssetManager.
        get { return AssetManager.Instance.ShardTypes; }
    }
}
