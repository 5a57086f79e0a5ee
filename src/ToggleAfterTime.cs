/*
 * Swaps one GameObject for another once m_timeToChange seconds have passed after Awake, hiding the
 * initial object and showing the final one. Either reference may be left empty.
 */
using UnityEngine;

public class ToggleAfterTime : MonoBehaviour {

    [SerializeField]
    private GameObject m_initialGameObject = default;

    [SerializeField]
    private GameObject m_finalGameObject = default;

    [SerializeField]
    private float m_timeToChange = 10.0f;
    
    private float m_timeLeft;

    private void Awake() {
        m_timeLeft = m_timeToChange;
    }
    
    private void Update() {
        m_timeLeft -= Time.deltaTime;
        if( m_timeLeft <= 0.0f ) {
            if( m_initialGameObject ) {
                m_initialGameObject.SetActive(false);
            }
            if( m_finalGameObject ) {
                m_finalGameObject.SetActive(true);
            }
            // Disabling the component stops Update, so the swap happens once. Re-enabling it
            // repeats the swap on its next Update, because the timer is not reset.
            enabled = false;
        }
    }
}
