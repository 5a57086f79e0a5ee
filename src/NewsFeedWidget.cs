using UnityEngine;

/// <summary>
/// The start screen's news panel.
/// </summary>
public class NewsFeedWidget : MonoBehaviour
{
}
