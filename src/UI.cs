/*
 * Abstract base for UI roots that caches the UIRoot on the same object and leaves the camera to
 * subclasses.
 */
using UnityEngine;

public abstract class UI : MonoBehaviour
{
    private UIRoot m_root;
    
    public UIRoot UIRoot { get { return m_root; } }
    public abstract UICamera UICamera { get; }

    /// <summary>
    /// Subclasses that override this must call base.Awake, or UIRoot stays null.
    /// </summary>
    protected virtual void Awake()
    {
        m_root = GetComponent<UIRoot>();
    }
}
