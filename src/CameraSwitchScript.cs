/*
 * Turns the camera held in switchCamera on or off; the field must be set first, or the call
 * throws.
 */
using UnityEngine;

public class CameraSwitchScript : MonoBehaviour
{
    public Camera switchCamera;

    public void CameraEnableDisable(bool enable)
    {
        switchCamera.enabled = enable;
    }
}
