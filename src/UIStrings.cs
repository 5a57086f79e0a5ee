using UnityEngine;

/// <summary>
/// Scene-wide holder of the interface's own text links (prompts, buttons, stat announcements),
/// reached through Instance. Their texts are in the UI string library, UIManager.StringLibrary.
/// </summary>
public class UIStrings : MonoBehaviour, IStringLibraryOwner
{
    /// <summary>
    /// Each link starts as a new StringLink, so the getters are not null on a fresh component.
    /// </summary>
    [SerializeField]
    private StringLink m_announcementCard = new StringLink();
    [SerializeField]
    private StringLink m_announcementCards = new StringLink();
    [SerializeField]
    private StringLink m_back = new StringLink();
    [SerializeField]
    private StringLink m_cardTypeDetailedTemplate = new StringLink();
    [SerializeField]
    private StringLink m_continue = new StringLink();
    [SerializeField]
    private StringLink m_defenceGain = new StringLink();
    [SerializeField]
    private StringLink m_defenceLose = new StringLink();
    [SerializeField]
    private StringLink m_diceReroll = new StringLink();
    [SerializeField]
    private StringLink m_diceRerollPrompt = new StringLink();
    [SerializeField]
    private StringLink m_discard = new StringLink();
    [SerializeField]
    private StringLink m_discardCardPrompt = new StringLink();
    [SerializeField]
    private StringLink m_discardCardsPrompt = new StringLink();
    [SerializeField]
    private StringLink m_inspect = new StringLink();
    [SerializeField]
    private StringLink m_pendulumRetryPrompt = new StringLink();
    [SerializeField]
    private StringLink m_promptRedraw = new StringLink();
    [SerializeField]
    private StringLink m_redraw = new StringLink();
    [SerializeField]
    private StringLink m_retry = new StringLink();
    [SerializeField]
    private StringLink m_select = new StringLink();
    /// <summary>
    /// StatGain and StatLose are the stat announcement lines. Stats pick StatGain for a change of
    /// zero or more and StatLose below zero.
    /// </summary>
    [SerializeField]
    private StringLink m_statGain = new StringLink();
    [SerializeField]
    private StringLink m_statLose = new StringLink();

    private static UIStrings m_instance;

    public static UIStrings Instance
    {
        get { return m_instance; }
    }

    public StringLink AnnouncementCard
    {
        get { return m_announcementCard; }
    }

    public StringLink AnnouncementCards
    {
        get { return m_announcementCards; }
    }

    public StringLink Back
    {
        get { return m_back; }
    }

    public StringLink CardTypeDetailedTemplate
    {
        get { return m_cardTypeDetailedTemplate; }
    }

    public StringLink Continue
    {
        get { return m_continue; }
    }

    public StringLink DefenceGain
    {
        get { return m_defenceGain; }
    }

    public StringLink DefenceLose
    {
        get { return m_defenceLose; }
    }

    public StringLink DiceReroll
    {
        get { return m_diceReroll; }
    }

    public StringLink DiceRerollPrompt
    {
        get { return m_diceRerollPrompt; }
    }

    public StringLink Discard
    {
        get { return m_discard; }
    }

    public StringLink DiscardCardPrompt
    {
        get { return m_discardCardPrompt; }
    }

    public StringLink DiscardCardsPrompt
    {
        get { return m_discardCardsPrompt; }
    }

    public StringLink Inspect
    {
        get { return m_inspect; }
    }

    public StringLink PendulumRetryPrompt
    {
        get { return m_pendulumRetryPrompt; }
    }

    public StringLink PromptRedraw
    {
        get { return m_promptRedraw; }
    }

    public StringLink Redraw
    {
        get { return m_redraw; }
    }

    public StringLink Retry
    {
        get { return m_retry; }
    }

    public StringLink Select
    {
        get { return m_select; }
    }

    public StringLink StatGain
    {
        get { return m_statGain; }
    }

    public StringLink StatLose
    {
        get { return m_statLose; }
    }

    /// <summary>
    /// The texts of these links are looked up in UIManager's library, not in one on this object.
    /// </summary>
    public StringLibrary StringLibrary
    {
        get { return UIManager.StringLibrary; }
    }

    private void Awake()
    {
        // The last instance to wake becomes Instance. Until then, Instance is null.
        m_instance = this;
    }

    private void OnDestroy()
    {
        // Instance is cleared only if it is still this one, so destroying an older copy keeps a
        // newer Instance.
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
}
