/*
 * Gathers the card's keywords two ways: ORed into one flags value in m_value, and appended one by
 * one to the blackboard list m_bbField. The list is never cleared, so running the task twice adds
 * each keyword twice. If the list is null, only the flags value is written.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutKeywordsInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<Keyword> m_value = new BBParameter<Keyword>();

    [SerializeField, HideInInspector, RequiredField, BlackboardOnly]
    public BBParameter<List<Keyword>> m_bbField = new BBParameter<List<Keyword>>();

    /// <summary>
    /// The summary shows the override agent's name, or "Card" when there is none, and the list
    /// parameter, or a bold "?" while the list has no value.
    /// </summary>
    protected override string info
    {
        get
        {
            string agentName = "Card";
            if(OverrideAgent != null)
            {
                agentName = OverrideAgent.ToString();
            }

            string bbString = "<b>?</b>";
            if(m_bbField != null && m_bbField.value != null)
            {
                bbString = m_bbField.ToString();
            }

            return string.Format("Put {0}'s keywords in {1}", agentName, bbString);
        }
    }

    protected override void OnExecute()
    {
        // Gold is the keyword 0, so the result starts empty and holds only the card's own keywords.
        Keyword keywords = Keyword.Gold;

        foreach (Keyword keyword in Card.Keywords)
        {
            // ORing merges the flags: keywords A and B give A|B. A keyword that appears twice
            // changes the flags only once but is added to the list twice.
            keywords |= keyword;

            if (m_bbField.value != null)
            {
                m_bbField.value.Add(keyword);
            }
        }

        m_value.value = keywords;

        EndAction();
    }
}
