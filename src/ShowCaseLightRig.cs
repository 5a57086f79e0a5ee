using UnityEngine;

/// <summary>
/// The lights that light a showcase; they fade up together and go dark together.
/// </summary>
public class ShowCaseLightRig : MonoBehaviour
{
	public void Show()
	{
		foreach (LightIntensityTween lightTween in GetComponentsInChildren<LightIntensityTween>(true))
		{
			lightTween.Show(0f);
		}
	}

	public void Hide()
	{
		foreach (LightIntensityTween lightTween in GetComponentsInChildren<LightIntensityTween>(true))
		{
			lightTween.Hide();
		}
	}
}
