/*
 * Base for slot sprites: a subclass supplies the sprite name, which is applied on enable and
 * whenever Set is called.
 */
using UnityEngine;

public abstract class UIInventorySlotSprite : MonoBehaviour
{
    #region Inspector Interface

    [SerializeField]
    private UISprite m_sprite;

    #endregion

    #region Abstract Methods

    protected abstract string GetSpriteName();

    #endregion

    #region Methods

    private void OnEnable()
    {
        Set();
    }

    public void Set()
    {
        m_sprite.spriteName = GetSpriteName();
    }

    #endregion
}
