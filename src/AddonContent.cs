using UnityEngine;

/// <summary>
/// Marks a card as content of an add-on: the card is only there while the add-on is unlocked.
/// </summary>
public class AddonContent : MonoBehaviour
{
    [SerializeField]
    private AddonSetLink m_addonSet = new AddonSetLink();

    public bool IsUnlocked()
    {
        AddonSet addonSet = m_addonSet.Resolve();
        return addonSet != null && addonSet.IsUnlocked;
    }
}
