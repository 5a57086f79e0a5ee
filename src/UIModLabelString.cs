/*
 * Sets the UILabel on this object from m_stringWithModSupport in both Awake and OnEnable, so the
 * text is applied again each time the object is re-enabled.
 */
using UnityEngine;

public class UIModLabelString : MonoBehaviour
{

    [SerializeField]
    private StringLink m_stringWithModSupport; 

    [SerializeField]
    private StringLink m_stringWithoutModSupport;

    private UILabel Label
    {
        get
        {
            return GetComponent<UILabel>();
        }
       
    }

    void Awake()
    {
        SetLabelString();
    }

    void OnEnable()
    {
        SetLabelString();
    }

    private void SetLabelString()
    {
        StringLink stringToUse = m_stringWithModSupport;
        UIUtils.SetLabelText(Label, stringToUse);
    }
}
