using System;
using UnityEngine;

/// <summary>
/// The content side of a pause page, filled by its sub-menu. Cancelling in it clears it and raises
/// OnBack, so the sub-menu takes the selection again.
/// </summary>
public class PauseMenuContents : MonoBehaviour
{
    [SerializeField] protected Transform m_contentRoot;
    [SerializeField] protected UISelectableGroup m_selectableGroup;

    public event Action OnBack;

    protected virtual void Awake()
    {
        m_selectableGroup.CancelAction = s => Back();
    }

    protected void Back()
    {
        ClearContent();
        if (OnBack != null)
            OnBack();
    }

    /// <summary>
    /// Removes what the page shows.
    /// </summary>
    public virtual void ClearContent()
    {
        UISelection.UnlockGroup(m_selectableGroup);
        UISelection.TryClearGroup(m_selectableGroup);

        foreach (Transform child in m_contentRoot)
            Destroy(child.gameObject);
    }
}
