using Fentera.Settings;
using UnityEngine;

/// <summary>
/// Offers apprentice mode (easier combat) to a player who keeps failing: the profile counts the
/// challenges failed in a row, and once there are enough, the challenge map asks once whether to
/// turn the mode on.
/// </summary>
public static class ApprenticeModeHelper
{
	private const string k_failuresKey = "ApprenticeModeFailures";
	private const string k_promptedKey = "ApprenticeModePrompted";
	private const int k_failuresBeforePrompt = 3;

	/// <summary>
	/// The prompt dialogue; its text and option labels are its own.
	/// </summary>
	private const string k_promptDialoguePath = "ApprenticeModePromptDialogue";

	/// <summary>
	/// Counts a failed challenge towards the prompt; a completed one starts the count again.
	/// </summary>
	public static void PostChallengeResult(Player a_player, Challenge a_challenge)
	{
		KeyData keyData = ProfileManager.Instance.Profile.KeyData;
		if (a_challenge.Status == Challenge.StatusType.Fail)
		{
			if (!a_player.ApprenticeCombat)
			{
				keyData.SetInt(k_failuresKey, keyData.GetInt(k_failuresKey) + 1);
			}
		}
		else if (a_challenge.Status == Challenge.StatusType.Success || a_challenge.Status == Challenge.StatusType.SuccessToken)
		{
			keyData.SetInt(k_failuresKey, 0);
		}
	}

	/// <summary>
	/// Asks, once, whether to turn apprentice mode on, when the player has failed enough
	/// challenges in a row and the mode is off.
	/// </summary>
	public static void PromptForApprenticeMode()
	{
		KeyData keyData = ProfileManager.Instance.Profile.KeyData;
		SettingsManager settings = SettingsManager.Instance;
		if (settings == null || settings.GeneralSettings.ApprenticeMode
			|| keyData.GetInt(k_promptedKey) != 0 || keyData.GetInt(k_failuresKey) < k_failuresBeforePrompt)
		{
			return;
		}

		Dialogue prefab = Resources.Load<Dialogue>(k_promptDialoguePath);
		if (prefab == null)
		{
			return;
		}

		keyData.SetInt(k_promptedKey, 1);

		Dialogue dialogue = Dialogue.Show(prefab);
		dialogue.SetOptionAction(0, () =>
		{
			dialogue.Close();
			settings.GeneralSettings.ApprenticeMode = true;
			settings.SaveAndRecordCurrentSettings();
		});
		dialogue.SetOptionAction(1, () => dialogue.Close());
	}
}
