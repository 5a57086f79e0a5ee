using UnityEngine;

/// <summary>
/// A stand-in of the player put at a level's player spawn, for measuring the scene's graphics
/// from where the player would stand.
/// </summary>
public class PlayerProxy : MonoBehaviour
{
}
