using UnityEngine;

/// <summary>
/// Marks the controller of Kallas, the final boss.
/// </summary>
public class Kallas : MonoBehaviour
{
}
