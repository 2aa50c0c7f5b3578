using UnityEngine;
using Qualcomm.Vuforia;

/// <summary>
/// Listens to the image target's trackable on its own object and hands the target's GameObject to
/// whoever listens (ApplicationController) when the camera finds or loses it.
/// </summary>
public class DefaultTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
	public delegate void trackerEvent(GameObject target);
	public static event trackerEvent foundTracker;
	public static event trackerEvent lostTracker;

	private TrackableBehaviour trackableBehaviour_;

	void Start()
	{
		trackableBehaviour_ = GetComponent<TrackableBehaviour>();
		if (trackableBehaviour_)
		{
			trackableBehaviour_.RegisterTrackableEventHandler(this);
		}
	}

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
			if (foundTracker != null) foundTracker(gameObject);
		}
		else if (lostTracker != null)
		{
			lostTracker(gameObject);
		}
	}
}
