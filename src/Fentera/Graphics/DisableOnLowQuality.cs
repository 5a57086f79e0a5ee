/*
 * An empty MonoBehaviour that holds no data and runs no code.
 */
using UnityEngine;

namespace Fentera.Graphics
{
    public class DisableOnLowQuality : MonoBehaviour
    {
    }
}
