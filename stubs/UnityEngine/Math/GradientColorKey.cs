// Stand-in for UnityEngine.GradientColorKey (Unity engine): a colour at a time (0..1) of a Gradient.
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            this.color = col;
            this.time = time;
        }
    }
}
