/// <summary>
/// A chance card that carries a ChanceType. When activated it reports that type through a static
/// handler shared by all chance cards, and then finishes activation through the base card. It also
/// extends the base minigame effect names with a chance-specific suffix.
/// </summary>
public class ChanceCard : Card
{
    public delegate void OnChanceActivatedHandler(ChanceType a_chanceType);

    [UnityEngine.SerializeField]
    private Fentera.Data.CardData m_cardData = null;

    [UnityEngine.SerializeField]
    private ChanceType m_chanceType;

    /// <summary>
    /// Static, so one set of subscribers hears activations from every chance card.
    /// </summary>
    public static OnChanceActivatedHandler OnChanceActivated { get; set; }

    public override Fentera.Data.CardData CardData
    {
        get
        {
            return this.m_cardData;
        }

        protected set
        {
            this.m_cardData = value;
        }
    }

    public override CardType CardType
    {
        get { return global::CardType.Chance; }
    }

    public ChanceType ChanceType
    {
        get
        {
            return this.m_chanceType;
        }
    }

    public override string OnMinigameChooseEffect
    {
        // Appends "_chance_" and the lower-cased enum name, so a base effect "x" with a type named
        // Foo gives "x_chance_foo".
        get { return base.OnMinigameChooseEffect + "_chance_" + ChanceType.ToString().ToLower(); }
    }

    public override string OnMinigameWheelEffect
    {
        get { return base.OnMinigameWheelEffect + "_chance_" + ChanceType.ToString().ToLower(); }
    }

    protected override void OnActivate(System.Action<Card> a_callback)
    {
        if (OnChanceActivated != null)
        {
            // Subscribers run synchronously before activation ends.
            OnChanceActivated.Invoke(this.m_chanceType);
        }
        
        // Ends activation whether or not any handler is subscribed, so the callback always runs.
        EndActivate(a_callback);
    }
}
