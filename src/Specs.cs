/*
 * Shows specsCanvas while the parent image target is detected or tracked, and hides it for any
 * other status.
 */
using UnityEngine;
using Vuforia;

public class Specs : MonoBehaviour, ITrackableEventHandler
{
    TrackableBehaviour mTrackableBehaviour;

    void OnEnable()
    {
        // Runs on every enable, so each re-enable schedules SetupEvent again one second later.
        Invoke("SetupEvent", 1);
    }

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
        // A missing canvas is only logged, along with the child count, and the method carries on.
        if (!specsCanvas){
            Debug.Log("no specs canvas");
            Debug.Log(transform.childCount);
        }

		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
			specsCanvas.SetActive(true);
		}
		else
		{
			specsCanvas.SetActive(false);
		}
	}

	void SetupEvent()
	{
		mTrackableBehaviour = GetComponentInParent<TrackableBehaviour>();
		if (mTrackableBehaviour)
		{
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
            // The canvas is hidden as soon as the handler is registered, before any tracking
            // status arrives.
            specsCanvas.SetActive(false);
		}
	}

    public GameObject specsCanvas;

}
