/*
 * Once at Start, passes the serialized target value, duration and delay to LerpToValue on a
 * ShaderPropertyTween found on the same GameObject.
 */
using UnityEngine;

public class ShaderPropertyTweenHelper : MonoBehaviour
{
    [SerializeField] float m_delay;
    [SerializeField] float m_targetValue = 1f;
    [SerializeField] float m_duration = 1f;

    private void Start()
    {
        ShaderPropertyTween propertyTween = GetComponent<ShaderPropertyTween>();
        // Without that component on this GameObject, the script does nothing.
        if (propertyTween != null)
        {
            propertyTween.LerpToValue(m_targetValue, m_duration, a_delay:m_delay);
        }
    }
}
