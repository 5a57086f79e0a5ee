/*
 * Each frame, after movement, rotates this object to face opposite the player camera's forward
 * direction. Nothing happens while no player camera instance exists.
 */
using Fentera.Cameras;
using UnityEngine;

public class Billboard : MonoBehaviour
{


    void LateUpdate()
    {
        if (PlayerCamera.Instance)
        {
            Transform cameraTransform = PlayerCamera.Instance.transform;
            this.transform.rotation = Quaternion.LookRotation(-cameraTransform.forward);
        }
    }
}
