/*
 * Counts nested Push and Pop calls. The first Push turns the lighting preset on, either at once or
 * after a delay that Update counts down. The Pop that brings the count back to zero turns it off.
 */
using UnityEngine;

public class EventNodeLight : MonoBehaviour
{
  [SerializeField] LightingPreset m_lightingPreset;

  int m_counter;
  float m_timer;

  void Update()
  {
    if (m_timer > 0f)
    {
      m_timer -= Time.deltaTime;
      if (m_timer <= 0f)
      {
        m_lightingPreset.TriggerOn();
      }
    }
  }

  public void Push(float a_delay)
  {
    if (m_counter == 0)
    {
      if (a_delay > 0f)
      {
        m_timer = a_delay;
      }
      else
      {
        m_lightingPreset.TriggerOn();
      }
    }
    ++m_counter;
  }

  public void Pop()
  {
    --m_counter;
    if (m_counter == 0)
    {
      // Clearing the timer stops a pending delayed TriggerOn from firing after the preset has been
      // turned off.
      m_timer = 0f;
      m_lightingPreset.TriggerOff();
    }
  }
}
