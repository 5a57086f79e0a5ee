// Stand-in for UILocalize (NGUI): marks a label whose text comes from the string tables. The
// game's Set/Append calls take its own string types and are not part of this library.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
}
