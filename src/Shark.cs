/*
 * Sets the Animator's markerActive bool from the tracking status of the nearest TrackableBehaviour
 * in its parents: true on detected, tracked or extended-tracked, false on any other status.
 */
using UnityEngine;
using Vuforia;

public class Shark : MonoBehaviour, ITrackableEventHandler
{
    TrackableBehaviour mTrackableBehaviour;
    Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        // Registration waits one second; with no TrackableBehaviour in the parents nothing is
        // registered and markerActive keeps its animator default.
        Invoke("SetupEvent", 1);
    }

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
			anim.SetBool("markerActive", true);
		}
		else
		{
			anim.SetBool("markerActive", false);
		}
	}

    void SetupEvent()
    {
        mTrackableBehaviour = GetComponentInParent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }
}
