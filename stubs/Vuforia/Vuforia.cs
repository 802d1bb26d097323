// Stand-in for the Vuforia SDK: abstract bases, trackables and the camera device. No tracking runs here.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public abstract class TrackableBehaviour : MonoBehaviour
	{
		public enum Status { UNKNOWN, NOT_FOUND, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

		public string TrackableName;

		Status mStatus = Status.UNKNOWN;
		readonly List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			if (!mHandlers.Contains(handler)) mHandlers.Add(handler);
		}

		/// <summary>
		/// Not Vuforia API: the stand-in's hook for hosts and tests, since no device sends tracking events.
		/// Sets the status and calls every registered handler with (previous, new).
		/// </summary>
		public void OnTrackerUpdate(Status newStatus)
		{
			Status previous = mStatus;
			mStatus = newStatus;
			foreach (ITrackableEventHandler handler in mHandlers.ToArray())
				handler.OnTrackableStateChanged(previous, newStatus);
		}
	}

	public abstract class ImageTargetAbstractBehaviour : TrackableBehaviour { }
	public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour { }
	public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }
	public abstract class CloudRecoAbstractBehaviour : MonoBehaviour { }
	public abstract class DeviceTrackerAbstractBehaviour : MonoBehaviour { }
	public abstract class DigitalEyewearAbstractBehaviour : MonoBehaviour { }
	public abstract class HideExcessAreaAbstractBehaviour : MonoBehaviour { }

	/// <summary>The AR camera is a device: the stand-in accepts every focus mode.</summary>
	public class CameraDevice
	{
		public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

		static readonly CameraDevice sInstance = new CameraDevice();
		FocusMode mFocusMode;

		public static CameraDevice Instance { get { return sInstance; } }

		public bool SetFocusMode(FocusMode mode)
		{
			mFocusMode = mode;
			return true;
		}
	}
}
