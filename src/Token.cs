using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds token data and behaviors for a tiki token.
/// Tokens hold code to process reward data.
/// Tokens are activated when played, and will process their rewards, and then free up their slots on the card (if applicable).
///
/// **Tokens are always "played" with "Play Card From Zone" rewards. They are NEVER "played" as a part of a  "bonus action" rewards**
///
/// To maintain the visual correctness of the game field, the cards and tokens will only move on their respective zones.
/// For example, if a token is placed on a card, the card will be moved from the hand once it is done animating its placement.
///
/// After a player is done using the token, the card will go where it would normally go after being played.
/// The animation of the token will do nothing to change the visual state of the card. (i.e. Activating a token on a card in the player's hand will not do anything to the card)
/// </summary>
public class Token : MonoBehaviour
{
    /// <summary>
    /// Aka the card/deck/item that is being upgraded with this token.
    /// </summary>
    TokenOwner m_owner = null;
    public delegate void DataDelegate(List<Data> a_data);

    /// <summary>
    /// A list of data objects that determines what this token does when clicked/activated.
    /// </summary>
    List<Data> m_data = null;
    public AnimatedProp AnimatedProp { get { return m_animatedProp; } }
    AnimatedProp m_animatedProp = null;
    MotionController m_tokenMotionController = null;
    TokenNode m_tokenNode = null;

    /// <summary>
    /// Bone the token is attached to.
    /// -1 is used to indicate that it isn't attached to a bone.
    /// </summary>
    int m_boneIndex = -1;
    public int BoneIndex { get { return m_boneIndex; } set { m_boneIndex = value; } } 
    public UISelectable Selectable { get { return GetComponent<UISelectable>(); } }
    public MotionController MotionController { get { return m_tokenMotionController; } set { m_tokenMotionController = value; } }
    public TokenNode Node { get { return m_tokenNode; } set { m_tokenNode = value; } }

    /// <summary>
    /// Allows us to control which voice trigger plays when the token is activated.
    /// </summary>
    Voice.Trigger m_activateVoiceTrigger = Voice.Trigger.TokenActivate;
    public Voice.Trigger ActivateVoiceTrigger { set { m_activateVoiceTrigger = value; } }
    public TokenOwner Owner { get { return m_owner; } }

    /// <summary>
    /// Builds a single token.
    ///
    /// a_owner and a_appearance will get saved onto the token.
    /// They will also decide how this token will do things once its clicked/activated, and what the visual appearance of the token is.
    /// </summary>
    public static Token Build(TokenAppearance a_appearance, TokenOwner a_owner)
    {
        //Get the token owner prefab
        if (a_owner != null)
            a_owner = GetTokenOwnerPrefab(a_owner);

        // With no owner, "transfer" is used only in the GameObject's name.
        string name = a_owner == null ? "transfer" : a_owner.name;

        //Build out the gameobjetc
        GameObject gameObject = new GameObject("Token (" + name + ")");
        gameObject.layer = LayerMask.NameToLayer("3DUI");

        Token token = gameObject.AddComponent<Token>();
        // The MotionController is added before Init so the token is complete as soon as Build
        // returns.
        token.MotionController = gameObject.AddComponent<MotionController>();
        //Init the token
        token.Init(a_owner, a_appearance, gameObject.AddComponent<AnimatedProp>());

        return token;
    }

    /// <summary>
    /// Grabs the referenced token database from the given token owner.
    ///
    /// We do this so that we can update token/reward text dynamically while the game is running.
    /// </summary>
    public static TokenOwner GetTokenOwnerPrefab(TokenOwner a_owner)
    {
        // All three sources are read before a_owner is reassigned, because the branches below
        // replace it.
        Card card = a_owner.Card;
        Addon addon = a_owner.Addon;
        ShardType shardType = a_owner.Shard;

        //Grab the token owner from card/addong/shardtype is needed.
        if (card != null)
        {
            // The card is looked up again by its GUID so the current asset's token data and text
            // are used, not the copy held by the caller.
            Card newCard = AssetManager.Instance.Cards.GetByGuid(card.AssetGuid);

            // A card's own TokenOwner maps to the looked-up card's TokenOwner. Any other owner on
            // a card is taken as the challenge reward token.
            if (card.TokenOwner == a_owner)
                a_owner = newCard.TokenOwner;
            else
            {
                ChallengeCard challengeCard = newCard as ChallengeCard;
                a_owner = challengeCard.ChallengeRewardToken;
            }
        }
        else if (addon != null)
        {
            TokenAddon newAddon = AssetManager.Instance.Addons.GetByGuid(addon.AssetGuid) as TokenAddon;

            if (newAddon != null && newAddon.TokenOwner == a_owner)
                a_owner = newAddon.TokenOwner;
        }
        else
        {
            // Reached only when there is neither a card nor an addon, so the owner is expected to
            // come from a shard type.
            ShardType newShardType = AssetManager.Instance.ShardTypes.GetByGuid(shardType.AssetGuid);

            if (newShardType != null)
            {
                TokenOwner tempOwner = newShardType.GetOwnerPrefab(a_owner);

                // If the shard type gives no prefab, the owner passed in is kept.
                if (tempOwner != null)
                    a_owner = tempOwner;
            }
        }

        // Every data entry is pointed at the resolved owner's string library. The "as" cast leaves
        // Library null if the library is not a LocalStringLibrary.
        foreach(var tokenData in a_owner.TokenDataCollection)
        {
            tokenData.Library = a_owner.StringLibrary as LocalStringLibrary;
        }

        return a_owner;
    }

    /// <summary>
    /// Sets up references for the token library.
    ///
    /// Also gives the token their 3d model that will represent this token, and sparkly effects.
    /// </summary>
    public void Init(TokenOwner a_owner, TokenAppearance a_appearance, AnimatedProp a_animatedProp)
    {
        // This root UISelectable is the one the Selectable property returns. Start subscribes to
        // its hover event.
        UISelectable newRoot = gameObject.AddComponent<UISelectable>();

        m_owner = a_owner;
        m_animatedProp = a_animatedProp;

        //Creates the token's visual appearance.
        m_animatedProp.Setup(a_appearance.ModelPrefab, a_appearance.EffectSetPrefab);

        //Add hover detection
        Collider cardCollider = m_animatedProp.Model.GetComponentInChildren<Collider>();
        if (cardCollider != null)
        {
            cardCollider.enabled = true;
            ColliderProxy cardProxy = cardCollider.gameObject.AddComponent<ColliderProxy>();
            cardProxy.Subscribe(gameObject);

            UISelectable uiSelectable = cardCollider.GetComponent<UISelectable>();
            if (uiSelectable == null)
            {
                uiSelectable = cardCollider.gameObject.AddComponent<UISelectable>();
            }
            // Selection on the model's collider is forwarded to the root, so hovering the 3D model
            // raises the root's hover event.
            uiSelectable.sendToSelectable = newRoot;
        }
    }

    private void Start()
    {
        // Start runs after Build has called Init, so the root UISelectable already exists here.
        Selectable.OnHoverEvent += this.OnHovered;
    }

    /// <summary>
    /// Starts the token's activation sequence.
    /// </summary>
    public void DoActivate(Action<Token> a_callback)
    {
        StartCoroutine(Activate(a_callback));
    }

    /// <summary>
    /// Waits for the token effects to display for a given duration, and then calls the given callback.
    /// </summary>
    private IEnumerator Activate(Action<Token> a_callback)
    {

        // Selection stays blocked for the whole sequence and is unlocked only after the rewards
        // have been displayed.
        UISelection.BlockSelection(Selectable);

        m_animatedProp.TriggerEffect("activate_start");

        // Setting the trigger to None turns off the voice line for this token.
        if (m_activateVoiceTrigger != Voice.Trigger.None)
        {
            Voice.Instance.PostTrigger(m_activateVoiceTrigger, m_owner);
        }

        //Wait for animation to finish. We are hiding a part of the card before it actually displays the reward.
        yield return new WaitForSeconds(1.5f);

        // The model is hidden rather than destroyed so the activation effects keep playing while
        // the rewards show.
        HideModel();

        CardSetModifierContainer csmContainer = DeckManager.Instance.CardSetModifierContainer;
        // Yielding on the returned value makes the sequence wait for the reward display.
        yield return csmContainer.DisplayRewards(m_owner.TokenDataCollection);

        UISelection.UnlockGroup(Selectable);

        //Callback function that we are done activating. Update our state.
        a_callback?.Invoke(this);
        //Stop the invoke to hide the models.
        CancelInvoke("HideModel");
        Destroy(this.gameObject);
    }


    /// <summary>
    /// Displays glows/highlights if applicable.
    /// </summary>
    private void OnHovered(UISelectable a_selectable, bool a_hovered)
    {
        m_animatedProp.TriggerEffect(a_hovered ? "glow_start" : "glow_stop");
    }

    /// <summary>
    /// Forces the model renderers/colliders to turn off.
    /// This way, our effects can still run.
    /// </summary>
    private void HideModel()
    {
        // Only the first MeshRenderer and the first Collider under the model are disabled.
        m_animatedProp.Model.GetComponentInChildren<MeshRenderer>().enabled = false;
        m_animatedProp.Model.GetComponentInChildren<Collider>().enabled = false;
    }

    /// <summary>
    /// Tiki tokens are the holders of the data.
    /// A token can link to MULTIPLE rewards datatables, since just one data library/data table can only hold one reward.
    /// </summary>
    [Serializable]
    public class Data
    {
        public bool IsDLC;
        public StringLink Text;
        public LocalStringLibrary Library;
        public CardRewards Rewards = new CardRewards();

        /// <summary>
        /// The one reward of this data: the first Add entry of Rewards, else the first Remove
        /// entry, else the first Unpin entry (null when Rewards is empty). Setting it makes it the
        /// only Add entry.
        /// </summary>
        public CardRewards.Entry Entry
        {
            get
            {
                if (Rewards.Add.Count > 0)
                    return Rewards.Add[0];
                if (Rewards.Remove.Count > 0)
                    return Rewards.Remove[0];
                if (Rewards.Unpin.Count > 0)
                    return Rewards.Unpin[0];
                return null;
            }
            set
            {
                Rewards.Add = new List<CardRewards.Entry> { value };
            }
        }

        /// <summary>
        /// Set-only: the Remove entries of Rewards.
        /// </summary>
        public List<CardRewards.Entry> Remove
        {
            set
            {
                Rewards.Remove = value;
            }
        }

        public Data()
        {

        }

        public Data(Data a_data)
        {
            Rewards = a_data.Rewards;
            IsDLC = a_data.IsDLC;
            Text = a_data.Text;
            Library = a_data.Library;
        }
    }
}
