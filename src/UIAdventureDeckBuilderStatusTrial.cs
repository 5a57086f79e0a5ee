/// <summary>
/// Status panel for trials modes, using only the base class behaviour.
/// </summary>
public class UIAdventureDeckBuilderStatusTrial : UIAdventureDeckBuilderStatus
{

}
