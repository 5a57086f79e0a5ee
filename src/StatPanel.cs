/*
 * Keeps four labels showing the player's health, gold, food and fame. On enable it subscribes to
 * each stat's update event and writes the current values; on disable it removes the same handlers.
 * Nothing is subscribed if no Player instance exists when the panel is enabled.
 */
using UnityEngine;

public class StatPanel : MonoBehaviour
{
    [SerializeField] private UILabel m_healthLabel;
    [SerializeField] private UILabel m_goldLabel;
    [SerializeField] private UILabel m_foodLabel;
    [SerializeField] private UILabel m_fameLabel;

    private void OnEnable()
    {
        Player player = Player.Instance;
        if (player != null)
        {
            // The health label shows both current and max health, so both events feed
            // UpdateHealthLabel.
            player.Health.OnUpdated += OnHealthChanged;
            player.MaxHealth.OnUpdated += OnMaxHealthChanged;
            UpdateHealthLabel();

            player.Gold.OnUpdated += OnGoldChanged;
            UpdateGoldLabel();

            player.Food.OnUpdated += OnFoodChanged;
            UpdateFoodLabel();

            player.Fame.OnUpdated += OnFameChanged;
            UpdateFameLabel();
        }
    }

    /// <summary>
    /// Removes the exact handlers added in OnEnable, so a re-enabled panel does not receive each
    /// event twice.
    /// </summary>
    private void OnDisable()
    {
        Player player = Player.Instance;
        if (player != null)
        {
            player.Health.OnUpdated -= OnHealthChanged;
            player.MaxHealth.OnUpdated -= OnMaxHealthChanged;

            player.Gold.OnUpdated -= OnGoldChanged;

            player.Food.OnUpdated -= OnFoodChanged;

            player.Fame.OnUpdated -= OnFameChanged;
        }
    }

    private void OnHealthChanged(StatModification a_mod, float a_diff)
    {
        UpdateHealthLabel();
    }

    private void OnMaxHealthChanged(StatModification a_mod, ModifiableFloat a_diff)
    {
        UpdateHealthLabel();
    }

    private void UpdateHealthLabel()
    {
        var player = Player.Instance;
        // Both values are rounded up, so 12.2 of 30.0 shows as "13/30" and 0.1 health still shows
        // as 1.
        m_healthLabel.text = string.Format("{0}/{1}", Mathf.CeilToInt(player.Health.Get()), Mathf.CeilToInt(player.MaxHealth.Get()));
    }

    private void OnGoldChanged(StatModification a_mod, int a_diff)
    {
        UpdateGoldLabel();
    }

    private void UpdateGoldLabel()
    {
        m_goldLabel.text = Player.Instance.Gold.Get().ToString();
    }

    private void OnFoodChanged(StatModification a_mod, int a_diff)
    {
        UpdateFoodLabel();
    }

    private void UpdateFoodLabel()
    {
        m_foodLabel.text = Player.Instance.Food.Get().ToString();
    }

    private void OnFameChanged(StatModification a_mod, int a_diff)
    {
        UpdateFameLabel();
    }

    private void UpdateFameLabel()
    {
        m_fameLabel.text = Player.Instance.Fame.Get().ToString();
    }
}
