using UnityEngine;

/// <summary>
/// The art an add-on's store page shows, a bundled prefab put into the page as it opens.
/// </summary>
public class AddonFeatureArt : MonoBehaviour
{
}
