/*
 * Plain data holder for a light source: position, radius and strength.
 */
using UnityEngine;

namespace Fentera.PostProcess
{
  public class WraithVoidLightSource
  {
    public Vector3 Position;
    public float Radius;
    public float Strength;
  }
}
