/*
 * Shows an on-screen breakpoint button that holds a flow until it is clicked. Break creates a new
 * GameObject carrying the helper and stores the text and callback, and a click runs the callback
 * and then destroys that object.
 */
using UnityEngine;

public class GraphBreakpointHelper : MonoBehaviour
{
	private string m_text;

	private System.Action m_callback;

	public static GraphBreakpointHelper Break(string a_text, System.Action a_callback)
	{
		GameObject gameObject = new GameObject();
		gameObject.name = "GraphBreakPointHelper";
		GraphBreakpointHelper graphBreakpointHelper = gameObject.AddComponent<GraphBreakpointHelper>();
		graphBreakpointHelper.Init(a_text, a_callback);
		return graphBreakpointHelper;
	}

	public void Init(string a_text, System.Action a_callback)
	{
		m_text = a_text;
		m_callback = a_callback;
	}

	/// <summary>
	/// Flexible spaces on both axes centre a button at least 300 by 170 pixels, labelled with the
	/// text and "Breakpoint", and it is redrawn on every GUI event until pressed.
	/// </summary>
	private void OnGUI()
	{
		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(m_text + "\nBreakpoint", GUILayout.MinWidth(300f), GUILayout.MinHeight(170f)))
		{
			m_callback();
			Object.Destroy(base.gameObject);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
}
