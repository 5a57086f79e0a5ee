// Stand-in for InControl.InControlManager (InControl input library): the behaviour that updates
// InputManager once a frame. InputManager creates it on a hidden object of its own, kept across
// scene loads, so the engine loop drives the input.
using UnityEngine;

namespace InControl
{
    internal sealed class InControlManager : MonoBehaviour
    {
        private void Update()
        {
            InputManager.Update();
        }
    }
}
