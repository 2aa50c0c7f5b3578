// Stand-in for Vuforia (Qualcomm's AR add-on for Unity). The AR camera is a device and is not rebuilt:
// an image target's trackable holds the state that the host sets (`track PATH found|lost`) and tells
// the handlers registered with it. The abstract behaviours are the bases that the scripts extend.
using System.Collections.Generic;
using UnityEngine;

public abstract class CloudRecoAbstractBehaviour : MonoBehaviour { }
public abstract class CylinderTargetAbstractBehaviour : MonoBehaviour { }
public abstract class DataSetLoadAbstractBehaviour : MonoBehaviour { }

namespace Qualcomm.Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    /// <summary>Something the AR camera can see; the host sets whether it is seen.</summary>
    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        private readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }

        /// <summary>The camera sees or loses the target: every registered handler is told.</summary>
        public void SetStatus(Status status)
        {
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour { }
}
