/*
 * Holds AloneTask listener wrappers on a GameObject, shared by its Apply and Revert runs.
 */
using System.Collections.Generic;
using UnityEngine;


public class AloneTaskHelper : MonoBehaviour
{
    private List<AloneTask.Listener> m_listeners = new List<AloneTask.Listener>();

    public List<AloneTask.Listener> Listeners => m_listeners;
}
