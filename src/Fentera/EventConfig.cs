/*
 * Empty abstract MonoBehaviour base that adds no members of its own.
 */
using UnityEngine;

namespace Fentera
{
  public abstract class EventConfig : MonoBehaviour
  {
  }
}
