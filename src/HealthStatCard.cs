/*
 * Shows the player's health as "current/max" and fills the card art by current over max. It tints
 * the fill while the player is poisoned. Each frame, Update compares both max and current health
 * with their last seen values. When both change in one frame, only the max change is queued, with
 * its effect name prefixed "max". Updates to poison and to the poison counter both go to one
 * colour handler.
 */
using UnityEngine;

public class HealthStatCard : FloatStatCard
{
	public override IStat<float> Stat																	{ get { return Player.Instance.Health; } }

	protected override string GetGainEffect( int a_diff )
	{
		if ( CombatEncounter.Instance != null )
			return "health_gain_combat";

		return "health_gain";
	}

	protected override string GetLoseEffect( int a_diff )
	{
		if ( CombatEncounter.Instance != null )
			return "health_lose_combat";

		return "health_lose";
	}


	private int m_lastMaxHealth;
	private Color m_healthFillColour = new Color(0.41568628f, 0.17254902f, 0.5882353f);

	public override void InitStat()
	{
		// Max health must be cached before base.InitStat. That call refreshes the card through
		// ShowStatUpdate, which divides by m_lastMaxHealth.
		m_lastMaxHealth = Mathf.CeilToInt( (float)Player.Instance.MaxHealth.Get() );

		var poison = Player.Instance.Poison;
		poison.OnUpdated += OnPoisonUpdated;
		
		var poisonCounter = Player.Instance.PoisonCounter;
		poisonCounter.OnUpdated += OnPoisonUpdated;

		base.InitStat();
	}

	protected override void OnDestroy()
	{
		if ( Player.Instance != null )
		{
			var poison = Player.Instance.Poison;
			poison.OnUpdated -= OnPoisonUpdated;
			
			var poisonCounter = Player.Instance.PoisonCounter;
			poisonCounter.OnUpdated -= OnPoisonUpdated;
		}

		base.OnDestroy();
	}

	private void OnPoisonUpdated( StatModification a_mod, int a_diff )
	{		
		// The colour depends only on IsPoisoned, not on which stat fired or on its diff.
		if ( Player.Instance.IsPoisoned )
		{
			GetComponent<MultiColourCardTemplateFillArtConfig>().SetColour(m_healthFillColour);
		}
		else
		{
			GetComponent<MultiColourCardTemplateFillArtConfig>().ResetColour();
		}
	}


	protected override void Update()
	{
		int statMaxHealthValue = Mathf.CeilToInt( (float)Player.Instance.MaxHealth.Get() );
		StatCard<float>.Change currentMaxChange = null;

		if ( m_lastMaxHealth != statMaxHealthValue )
		{
			int diff = statMaxHealthValue - m_lastMaxHealth;
			m_lastMaxHealth = statMaxHealthValue;
			currentMaxChange = GetMaxHealthChange( diff );
		}

		var statHealthvalue = GetStatValue( Stat );
		StatCard<float>.Change currentStatChange = null;

		if ( LastStatValue != statHealthvalue )
		{
			int diff = statHealthvalue - LastStatValue;
			LastStatValue = statHealthvalue;
			currentStatChange = GetChange( diff );
		}

		// If max and current health change in the same frame, only the max change is queued.
		// LastStatValue has already taken the new current value either way.
		if ( currentMaxChange != null )
		{
			ShowStatUpdate( currentMaxChange );
		}
		else if ( currentStatChange != null )
		{
			ShowStatUpdate( currentStatChange );
		}		

		ProcessChanges();
	}

	protected override void ShowStatUpdate( StatCard<float>.Change a_change )
	{
		base.ShowStatUpdate( a_change );
		// For example, 7 of 10 health fills 0.7 of the art.
		UpdateArtFill( (float)LastStatValue / (float)m_lastMaxHealth );
	}

	public override string GetStatValueString()
	{
		return LastStatValue + "/" + m_lastMaxHealth;
	}

	protected override StatCard<float>.Change GetChange( int a_diff )
	{
		var change = base.GetChange( a_diff );

		if ( change != null )
		{
			change.Category = FloatingText.Category.HealthStat;
		}

		return change;
	}

	private StatCard<float>.Change GetMaxHealthChange( int a_diff )
	{
		var change = GetChange( a_diff );

		if ( change != null )
		{
			// A health gain outside combat therefore yields "maxhealth_gain".
			change.Effect = "max" + change.Effect;
		}

		return change;
	}
}
