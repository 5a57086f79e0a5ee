using UnityEngine;

/// <summary>
/// The 2D interface's holder of on-screen indicators.
/// </summary>
public class UIIndicators : MonoBehaviour
{
}
