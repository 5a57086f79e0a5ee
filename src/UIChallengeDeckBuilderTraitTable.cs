/// <summary>
/// Keeps a trait table in step with the deck builder. On enable it shows the current challenge's
/// card, or nothing when no challenge exists, and subscribes to build-card hover events; on disable
/// it unsubscribes. Each hover clears every icon highlight, then highlights the icons that match
/// the hovered card.
/// </summary>
public class UIChallengeDeckBuilderTraitTable : UICardTraitTable {

    public UIChallengeDeckBuilderTraitTable()
        : base()
    {
        
    }

    private void OnEnable()
    {
        Challenge challenge = Challenge.Instance;
        if (challenge != null)
        {
            Set(challenge.Card);
        }
        else
        {
            Set(null);
        }

        RegisterEvents();
    }

    private void OnDisable()
    {
        DeregisterEvents();
    }

    private void RegisterEvents()
    {
        // Removing the handler first stops a repeated enable from adding it twice.
        DeregisterEvents();

        if( DeckBuilder.Instance != null )
        {
            DeckBuilder.Instance.OnActiveModeBuildCardHoveredEvent += OnBuildCardHovered;
        }
    }

    private void DeregisterEvents()
    {
        if( DeckBuilder.Instance != null )
        {
            DeckBuilder.Instance.OnActiveModeBuildCardHoveredEvent -= OnBuildCardHovered;
        }
    }

    private void OnBuildCardHovered( Card a_card )
    {
        for( int i = 0; i < Icons.Count; i++ )
        {
            Icons[i].Highlight( false );
        }

        if( a_card != null )
        {
            foreach( TraitIcon icon in GetMatchingIcons( a_card ) )
            {
                icon.Highlight( true );
            }
        }
    }
}
