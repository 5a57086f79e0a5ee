/*
 * Writes a random int into the result variable, drawn from min inclusive to max exclusive, then
 * ends immediately.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard")]
public class RandomInt : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_result;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_min = 0;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_max = 0;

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
            // Unity's integer Random.Range excludes max. For example, min 1 and max 4 give 1, 2 or
            // 3.
            return string.Format("Store random int between {0} (inclusive) and {1} (exclusive) in {2}", min, max, result);
        }
    }

    protected override void OnExecute()
    {
        // When min equals max, Unity returns min. For example, 0 and 0 give 0.
        int random = Random.Range(m_min.value, m_max.value);
        if(m_result != null)
        {
            m_result.value = random;
        }

        EndAction();
    }
}
