/*
 * Waits delay seconds, then moves the object every frame along m_direction at m_speed units per
 * second in its local space, which is the Translate default.
 */
using UnityEngine;

public class MoveInDirectionOverTime : MonoBehaviour {
    [SerializeField]
    private Vector3 m_direction;

    [SerializeField]
    private float m_speed;

    public float delay;
    private float timer;
    private bool run;

    // Update is called once per frame
    void Update() {

        if (!run) {
            timer += Time.deltaTime;
            if (timer > delay) {
                run = true;
            }
        }

        if (run) {
            transform.Translate(m_direction * Time.deltaTime * m_speed);
        }
    }
}
