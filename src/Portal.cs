using UnityEngine;

/// <summary>
/// Marks a portal. A fight that ends on a portal shows it with the portal camera (see CombatTask).
/// </summary>
public class Portal : MonoBehaviour
{
}
