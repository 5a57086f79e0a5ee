/*
 * Singleton handle for this GameObject, which Show and Hide switch on and off; Instance stays set
 * while the object is hidden and is cleared only on destroy.
 */
using UnityEngine;
using Fentera;


public class UIModels : MonoBehaviour
{

    private static UIModels m_instance;

    public static UIModels Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        // Awake runs only once the object is first active, so Instance is null until then.
        m_instance = this;
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
