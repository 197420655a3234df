/*
 * Flips the camera between back and front by stopping, deinitializing and reinitializing it in the
 * other direction, then turns continuous autofocus back on.
 */
using UnityEngine;
using Vuforia;

public class SwitchCamera : MonoBehaviour
{

    public void ChangeCameraView()
    {
        // Any direction other than back switches to back.
        if (CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_BACK)
        {
            RestartCamera(CameraDevice.CameraDirection.CAMERA_FRONT);
        }
        else
        {
            RestartCamera(CameraDevice.CameraDirection.CAMERA_BACK);
        }
    }


    void RestartCamera(CameraDevice.CameraDirection newDir)
    {
        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();
        CameraDevice.Instance.Init(newDir);
        CameraDevice.Instance.Start();
        // Focus mode is set only after Start, once the reinitialized camera is running.
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
}
