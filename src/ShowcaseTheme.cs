using UnityEngine;

/// <summary>
/// The look a unit's showcase is presented in; an asset of the showcase theme bundle.
/// </summary>
public class ShowcaseTheme : MonoBehaviour
{
}
