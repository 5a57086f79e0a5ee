// Stand-in for UnityEngine.ParticleSystemSimulationSpace (Unity engine): the space particles (or
// forces) are simulated in.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }
}
