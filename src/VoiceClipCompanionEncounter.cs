/// <summary>
/// Resolves the voice clip a companion speaks in the current combat encounter; the encounter card
/// picks the clip from the companion and the combat encounter's CompanionVoiceIndex. Null results
/// when there is no combat encounter or its companion voice is suppressed, when no Player exists,
/// or when Voice lacks exactly one Companion parameter. It is also null when the current
/// encounter's card isn't an EncounterCard. The companion check uses ReferenceEquals, which tests
/// only for a real null reference.
/// </summary>
public class VoiceClipCompanionEncounter : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            CombatEncounter combatEncounter = CombatEncounter.Instance;
            if (combatEncounter == null)
            {
                return null;
            }

            if (combatEncounter.SuppressCompanionVoice)
            {
                return null;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return null;
            }

            var activeParams = Voice.Instance.ActiveParams;
            if (activeParams == null || activeParams.Length != 1)
            {
                return null;
            }

            Companion companion = activeParams[0] as Companion;
            if (ReferenceEquals(companion, null))
            {
                return null;
            }

            Encounter encounter = Encounter.Instance;
            if (encounter == null)
            {
                return null;
            }

            EncounterCard encounterCard = encounter.Card as EncounterCard;
            if (encounterCard == null)
            {
                return null;
            }

            return encounterCard.GetCompanionVoiceClip(companion, combatEncounter.CompanionVoiceIndex);
        }
    }
}
