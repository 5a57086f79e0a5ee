using Fentera.Settings;

/// <summary>
/// Offers apprentice mode (easier combat) to a player who has failed a challenge: the profile
/// remembers the failure, and the challenge map then asks whether to turn the mode on.
/// </summary>
public static class ApprenticeModeHelper
{
	private const string k_promptKey = "ApprenticeModePrompt";

	/// <summary>
	/// A challenge failed without apprentice combat calls for the prompt; any other result does
	/// not.
	/// </summary>
	public static void PostChallengeResult(Player a_player, Challenge a_challenge)
	{
		bool prompt = a_challenge.Status == Challenge.StatusType.Fail && !a_player.ApprenticeCombat;
		ProfileManager.Instance.Profile.KeyData.SetInt(k_promptKey, prompt ? 1 : 0);
	}

	/// <summary>
	/// Asks whether to turn apprentice mode on, after a failed challenge while the mode is off.
	/// </summary>
	public static void PromptForApprenticeMode()
	{
		KeyData keyData = ProfileManager.Instance.Profile.KeyData;
		SettingsManager settings = SettingsManager.Instance;
		if (settings == null || settings.GeneralSettings.ApprenticeMode || keyData.GetInt(k_promptKey) == 0)
		{
			return;
		}

		keyData.SetInt(k_promptKey, 0);

		Dialogue dialogue = Dialogue.Show(MenuManager.Instance.ApprenticeModePromptDialoguePrefab);
		dialogue.SetOptionAction(0, () =>
		{
			dialogue.Close();
			settings.GeneralSettings.ApprenticeMode = true;
			settings.SaveAndRecordCurrentSettings();
		});
		dialogue.SetOptionAction(1, () => dialogue.Close());
	}
}
