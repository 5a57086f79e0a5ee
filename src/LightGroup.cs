using UnityEngine;

/// <summary>
/// A set of lights under one object, switched on and off together by activating the object.
/// </summary>
public class LightGroup : MonoBehaviour
{
}
