using UnityEngine;

/// <summary>
/// Marks the part of a weapon or artifact instance that carries its ability; the equipment card
/// is pointed at it whenever the equipment is made (see Inventory).
/// </summary>
public class Ability : MonoBehaviour
{
}
