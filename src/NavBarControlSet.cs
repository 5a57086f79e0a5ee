using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The controls of a NavBar for one kind of input device (controller, or keyboard and mouse).
/// </summary>
public abstract class NavBarControlSet : MonoBehaviour
{
    public abstract IEnumerable<NavBarControl> AllControls { get; }
}
