/*
 * Draws a cyan wire box in the editor showing the main UI camera's orthographic view, centred on
 * this object.
 */
using UnityEngine;

public class CameraBounds : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        // The box is twice the orthographic size tall and that height times the aspect wide, so
        // size 5 at aspect 1.6 gives 16 by 10.
        var orthSize = UICamera.mainCamera.orthographicSize * 2;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(transform.position, new Vector3(orthSize * UICamera.mainCamera.aspect, orthSize, 0));
    }
}
