/// <summary>
/// Shows the card's title through the label base class and updates it whenever the card raises its
/// title-set event, subscribing before the base fills the text.
/// </summary>
public class TitleCardTemplateComponent : LabelCardTemplateComponent
{
	protected override IStringLibraryReader GetText(Card a_card)
	{
		return a_card.Title;
	}

	public override void SetCard(Card a_card)
	{
		a_card.OnTitleSet += OnTitleSet;
		base.SetCard(a_card);
	}

	protected override void OnFree(Card a_card)
	{
		base.OnFree(a_card);
		a_card.OnTitleSet -= OnTitleSet;
	}

	private void OnTitleSet(Card a_card, IStringLibraryReader a_reader)
	{
		UpdateText(a_card);
	}
}
