// Stand-in for UIRoot (NGUI): marks the top of a UI hierarchy. Screen scaling is not modelled.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
