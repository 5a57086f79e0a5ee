using UnityEngine;

namespace Fentera.PostProcess
{
    /// <summary>
    /// Plain data record: a light that keeps the world darkening off around a position.
    /// </summary>
    public class WorldDarkenLightSource
    {
        public Vector3 Position;
        public float Radius;
        public float Exponent;
        public float Strength;
    }
}
