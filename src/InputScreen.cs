using UnityEngine;

/// <summary>
/// The 2D interface's screen of input prompts.
/// </summary>
public class InputScreen : MonoBehaviour
{
}
