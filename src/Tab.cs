/*
 * Exposes a serialized UISelectable reference as a read-only property.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
    [SerializeField] private UISelectable m_selectable = null;

    public UISelectable Selectable
    {
        get { return this.m_selectable; }
    }
}
