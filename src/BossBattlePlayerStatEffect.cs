/// <summary>
/// Base for player effects tied to chosen boss waves: each equipment-change call checks the wave
/// flags and calls OnApply or OnRevert only when the active state flips.
/// </summary>
public abstract class BossBattlePlayerStatEffect : UnityEngine.MonoBehaviour
{
  [System.Flags]
  public enum BossWave
  {
    First = 1 << 0,
    Second = 1 << 1,
    Third = 1 << 2,
  }

  [UnityEngine.SerializeField, EnumFlag]
  private BossWave m_wave;

  private bool m_applied;

  protected BossBattlePlayerStatEffect()
  {
  }

  protected virtual void OnApply() { }
  protected virtual void OnRevert() { }

  public void OnBossPlayerEquipmentChanged(BossBattlePlayerStatEffect.BossWave a_wave)
  {
    // Example: m_wave First|Third (5) with a_wave Second (2) gives 0, so the effect is inactive.
    bool a = ((int)m_wave & (int)a_wave) > 0;
    if (a != m_applied)
    {
      m_applied = a;
      if (m_applied)
        OnApply();
      else
        OnRevert();
    }
  }
}
