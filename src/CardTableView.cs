/*
 * Holds serialized transforms for four hands and offers a static helper that snaps a transform
 * onto a new parent.
 */
using UnityEngine;

public class CardTableView : MonoBehaviour
{
    [SerializeField] private Transform m_statHand;
    [SerializeField] private Transform m_equipmentHand;
    [SerializeField] private Transform m_modifierHand;
    [SerializeField] private Transform m_companionHand;

    public static void Set( CardTableView a_view )
    {
 
    }

    /// <summary>
    /// Assigning parent keeps the world pose, so the three local resets place the child at the
    /// parent's origin, unrotated, at unit scale.
    /// </summary>
    public static void SetParent(Transform a_transform, Transform a_parent)
    {
        a_transform.parent = a_parent;
        a_transform.localPosition = Vector3.zero;
        a_transform.localRotation = Quaternion.identity;
        a_transform.localScale = Vector3.one;
    }
}
