using System;

/// <summary>
/// Puts the player's trial and adventure cards on and takes them off: the player's trials data is
/// brought up to date, the card is dealt where it goes and the caller is called back with it.
/// </summary>
public class PlayerTrials
{
    /// <summary>
    /// One equip or unequip: the card, where it goes (an unequipped card is left where it lies
    /// for the caller to move on), what to call when done, and whether equipping starts the
    /// trial's objective.
    /// </summary>
    public class EquipData
    {
        public TrialCard Card;
        public CardContainer TargetContainer;
        public Action<TrialCard> Callback;
        public bool InitObjective;

        public EquipData()
        {
        }
    }

    /// <summary>
    /// Raised with each trial card taken off, before its callback.
    /// </summary>
    public static event Action<TrialCard> OnUnequip;

    public static void Equip(EquipData a_data)
    {
        TrialCard card = a_data.Card;
        Trials.Equip(Player.Instance.TrialsData, card);
        card.Trial.OnEquipped(a_data);

        Card.Deal(card, a_data.TargetContainer, (c, cc) => Callback(a_data));
    }

    public static void Unequip(EquipData a_data)
    {
        TrialCard card = a_data.Card;
        Trials.Unequip(Player.Instance.TrialsData, card);

        if (OnUnequip != null)
        {
            OnUnequip(card);
        }

        Callback(a_data);
    }

    private static void Callback(EquipData a_data)
    {
        if (a_data.Callback != null)
        {
            a_data.Callback(a_data.Card);
        }
    }
}
