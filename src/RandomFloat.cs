/*
 * Writes a random float between the blackboard min and max into the result variable, then ends
 * immediately. Unity's float Random.Range includes both ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard")]
public class RandomFloat : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<float> m_result;
    [SerializeField, HideInInspector]
    public BBParameter<float> m_min = 0f;
    [SerializeField, HideInInspector]
    public BBParameter<float> m_max = 0f;

    /// <summary>
    /// Shows a bold "?" for any parameter that is null.
    /// </summary>
    protected override string info
    {
        get
        {
            string min = "<b>?</b>";
            if (m_min != null)
            {
                min = m_min.ToString();
            }
            string max = "<b>?</b>";
            if(m_max != null)
            {
                max = m_max.ToString();
            }
            string result = "<b>?</b>";
            if(m_result != null)
            {
                result = m_result.ToString();
            }
            return string.Format("Store random float between {0} and {1} in {2}", min, max, result);
        }
    }

    protected override void OnExecute()
    {
        // If min equals max, the result is that value. For example, both at 0 give 0.
        float random = Random.Range(m_min.value, m_max.value);
        if(m_result != null)
        {
            m_result.value = random;
        }

        EndAction();
    }
}
