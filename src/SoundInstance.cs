using UnityEngine;

/// <summary>
/// A single instance of a sound being played.
/// </summary>
public class SoundInstance : MonoBehaviour
{
}
