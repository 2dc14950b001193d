/*
 * Locks the camera's height. A Player event captures the current position and turns the freeze on,
 * and a move-helper event can switch the freeze on or off directly.
 */
using LorvoNex;
using UnityEngine;

public partial class PlayerCameraController : MonoBehaviour
{
    private bool isYPosFreezed = false;

    private void Awake()
    {
        Player.OnFreezeCamYPos += FreezeCameraYPos;
        PlayerMoveHelper.OnSetCameraFreeze += SetFreezeCameraYPos;
    }


    private void OnDestroy()
    {
        Player.OnFreezeCamYPos -= FreezeCameraYPos;
        PlayerMoveHelper.OnSetCameraFreeze -= SetFreezeCameraYPos;
    }

    void Update()
    {
        if (isYPosFreezed)
        {
            Vector3 v = transform.position;
            // Only y is pinned to the captured value; x and z still follow any other movement of
            // the camera.
            v.y = cameraPos.y;
            transform.position = v;
        }
    }


    private void FreezeCameraYPos()
    {
        cameraPos = transform.position;
        SetFreezeCameraYPos(true);
    }


    private void SetFreezeCameraYPos(bool on)
    {
        isYPosFreezed = on;
    }
}
