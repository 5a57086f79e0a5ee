/// <summary>
/// Changes the local player's maximum health while the effect is active and undoes exactly that
/// change when it is reverted. On apply it runs the current max health through the CombatModifier
/// on this GameObject, stores the difference, and adds it. On revert it subtracts the stored
/// difference. The base class calls apply and revert alternately.
/// </summary>
public class BossBattleMaxHealthEffect : BossBattlePlayerStatEffect
{
  // delta ( because unity doesn't have clean modify UI and serialization way of overriding already ) or updateable stat
  private float m_diff;

  public BossBattleMaxHealthEffect()
  {
  }

  private CombatModifier Modifier { get { return GetComponent<CombatModifier>(); } }

  protected override void OnApply()
  {
    base.OnApply();

    // apply from target since its local player.
    Destroyable targetDestroyable = PlayerController.Instance.GetComponent<Destroyable>();
  
    ModifiableFloat maxHealth = targetDestroyable.MaxHealth;
    float newMaxHealth = (float)maxHealth;
    ModifyMaxHealth(targetDestroyable, ref newMaxHealth);

    // Example: max health 100 and a modifier result of 120 give m_diff 20, so revert later
    // subtracts 20 even if other effects changed max health in between.
    m_diff = (newMaxHealth - (float)maxHealth);
    float safetyAddHack = m_diff + (float)targetDestroyable.MaxHealth;
    targetDestroyable.MaxHealth = (ModifiableFloat)safetyAddHack;
  }

  protected override void OnRevert()
  {
    base.OnRevert();

    Destroyable targetDestroyable = PlayerController.Instance.GetComponent<Destroyable>();
    // Uses the m_diff from the last OnApply; the base class only reverts after an apply.
    targetDestroyable.MaxHealth = (ModifiableFloat)((float)targetDestroyable.MaxHealth - m_diff);
  }

  private void ModifyMaxHealth(Destroyable a_destroyable, ref float a_maxHealth)
  {
    Targetable target = a_destroyable.GetComponent<Targetable>();
    CombatModifier.Modify(Modifier, target, target, ref a_maxHealth);
  }
}
