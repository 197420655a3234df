/*
 * Sends a custom analytics event with no parameters whenever the TrackableBehaviour on this same
 * object changes to tracked or extended-tracked.
 */
using Vuforia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class MarkerAnalytics : MonoBehaviour, ITrackableEventHandler
{
    private TrackableBehaviour mTrackableBehaviour;
    // Start is called before the first frame update
    void Start()
    {
        // The TrackableBehaviour is looked up on this object, not in its parents; without one no
        // events are ever sent.
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus,TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
			// The event name comes from the object's name, e.g. "Poster" gives "Poster_event"; a
			// detected-only status sends nothing.
			string eventName = this.gameObject.name + "_event";
			AnalyticsEvent.Custom(eventName, new Dictionary<string, object>
			{
			});
        }
    }
}
