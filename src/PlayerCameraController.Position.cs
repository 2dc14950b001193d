using UnityEngine;

/// <summary>
/// The height held while the camera is frozen, and the camera-switch button: it shows or hides the
/// player camera over the board camera.
/// </summary>
public partial class PlayerCameraController
{
    private Vector3 cameraPos;

    void OnEnable()
    {
        EventsManager.OnCameraSwitch += SwitchCamera;
    }

    void OnDisable()
    {
        EventsManager.OnCameraSwitch -= SwitchCamera;
    }

    void SwitchCamera()
    {
        Camera playerCamera = GetComponent<Camera>();
        playerCamera.enabled = !playerCamera.enabled;
    }
}
