using UnityEngine;

/// <summary>
/// The content of a Dialogue: the prefab that a dialogue makes inside itself when it opens.
/// </summary>
public class UIDialogue : MonoBehaviour
{
}
