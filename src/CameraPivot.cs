using UnityEngine;

/// <summary>
/// A camera rig's pivot that can sit anywhere between two authored placements of it.
/// </summary>
public class CameraPivot : MonoBehaviour
{
    /// <summary>
    /// Places the pivot a_t of the way from a_from's local pose to a_to's.
    /// </summary>
    public void Lerp(CameraPivot a_from, CameraPivot a_to, float a_t)
    {
        Transform from = a_from.transform;
        Transform to = a_to.transform;
        transform.localPosition = Vector3.Lerp(from.localPosition, to.localPosition, a_t);
        transform.localRotation = Quaternion.Slerp(from.localRotation, to.localRotation, a_t);
    }
}
