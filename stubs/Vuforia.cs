// Stand-in for the Vuforia image-target engine: the camera is the host's. It reports a status for
// a target through TrackableBehaviour.OnTrackerUpdate; CameraDevice logs what it does.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        Status current = Status.NO_POSE;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);

        /// <summary>The host's call when the camera reports a status.</summary>
        public void OnTrackerUpdate(Status newStatus)
        {
            if (newStatus == current) return;
            var previous = current;
            current = newStatus;
            foreach (var handler in handlers.ToArray()) handler.OnTrackableStateChanged(previous, newStatus);
        }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_BACK, CAMERA_FRONT }
        public enum FocusMode { FOCUS_MODE_CONTINUOUSAUTO }

        public static CameraDevice Instance { get; } = new CameraDevice();
        CameraDirection direction = CameraDirection.CAMERA_BACK;

        public CameraDirection GetCameraDirection() => direction;
        /// <summary>
        /// Stop and Deinit here, like Init, Start and SetFocusMode below, only log or store the
        /// direction, unlike Vuforia, where these calls act on the device camera.
        /// </summary>
        public void Stop() => Debug.Log("CameraDevice: Stop");
        public void Deinit() => Debug.Log("CameraDevice: Deinit");

        public void Init(CameraDirection cameraDirection)
        {
            direction = cameraDirection;
            Debug.Log("CameraDevice: Init " + direction);
        }

        public void Start() => Debug.Log("CameraDevice: Start, opens " + direction);
        public void SetFocusMode(FocusMode mode) => Debug.Log("CameraDevice: SetFocusMode " + mode);
    }
}
