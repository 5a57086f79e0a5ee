/*
 * Writes the build stamp's revision number into the attached label. From Start it checks once per
 * frame, stopping after it finds both the stamp manager and its stamp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UILabel))]
public class BuildLabel : MonoBehaviour
{
	private UILabel m_label;
	private int m_svnRevision = -1;
		
	private void Awake()
	{
		m_label = GetComponent<UILabel>();
	}
	
	private IEnumerator Start()
	{
		while (true)
		{
			if (BuildStampManager.Instance != null && BuildStampManager.Instance.Stamp != null)
			{
				m_svnRevision = BuildStampManager.Instance.Stamp.SvnRevision;
				m_label.text = m_svnRevision.ToString();
				break;
			}
			
			yield return null;
		}	
	}
}
