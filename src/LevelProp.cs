using UnityEngine;

/// <summary>
/// Level prop.
/// </summary>
public class LevelProp : MonoBehaviour
{
}
