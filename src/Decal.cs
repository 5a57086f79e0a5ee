/*
 * Base decal whose defaults report it as never visible and ignore simulation time.
 */
using Fentera.Decals;
using UnityEngine;

public class Decal : MonoBehaviour
{
    public virtual bool IsVisible
    {
        get { return false; }
    }

    public virtual void Simulate(float a_time)
    {
    }
}
