/*
 * Supplies concrete Vuforia behaviours for scene objects. Most are empty subclasses of the
 * abstract Vuforia behaviours. DefaultTrackableEventHandler registers with the TrackableBehaviour
 * on its own object. On each status change it turns on or off every renderer, collider and audio
 * source beneath that object, and sends "ReqTrackingState" through MessageMng. It also asks for
 * continuous autofocus at start, on each new touch and whenever tracking is lost.
 * DigitalEyewearBehaviour adds a lazily found static instance.
 */
using UnityEngine;
using Vuforia;

namespace Vuforia
{
	/// <summary>
	/// Subclass with no added code, so the abstract Vuforia behaviour can be attached as a
	/// component.
	/// </summary>
	public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
	{

	}
}

namespace Vuforia
{
	public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
	{
	}
}

namespace Vuforia
{
	public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
	{
	}
}

namespace Vuforia
{
	public class DefaultTrackableEventHandler : MonoBehaviour,
	                                            ITrackableEventHandler
	{
		#region PRIVATE_MEMBER_VARIABLES

		private TrackableBehaviour mTrackableBehaviour;

		#endregion // PRIVATE_MEMBER_VARIABLES



		#region UNTIY_MONOBEHAVIOUR_METHODS

		void Start()
		{
			// Without a TrackableBehaviour on this object nothing registers, and tracking changes
			// never reach this handler.
			mTrackableBehaviour = GetComponent<TrackableBehaviour>();
			if (mTrackableBehaviour) {
				mTrackableBehaviour.RegisterTrackableEventHandler(this);
			}
			// focus mode
			// focus mode
			bool setSuccess = CameraDevice.Instance.SetFocusMode(
				CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
			// The focus result is only logged, and a false return changes nothing.
			Debug.Log("SetFocusMode setSuccess is : " + setSuccess);
		}
		

		void Update()
		{

            if (Input.touchCount > 0)
            {
                // Only the Began phase of the first touch counts, so focus is set once per new
                // touch rather than on every frame of a hold.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // focus mode
                    bool setSuccess = CameraDevice.Instance.SetFocusMode(
                        CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
                    Debug.Log("SetFocusMode setSuccess is : " + setSuccess);
                }
            }
		}
		
		#endregion // UNTIY_MONOBEHAVIOUR_METHODS



		#region PUBLIC_METHODS

		/// <summary>
		/// Implementation of the ITrackableEventHandler function called when the
		/// tracking state changes.
		/// </summary>
		public void OnTrackableStateChanged(
			TrackableBehaviour.Status previousStatus,
			TrackableBehaviour.Status newStatus)
		{
			// Every other status, NOT_FOUND included, is treated as lost.
			if (newStatus == TrackableBehaviour.Status.DETECTED ||
			    newStatus == TrackableBehaviour.Status.TRACKED ||
			    newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
			{
				OnTrackingFound();
			}
			else
			{
				OnTrackingLost();
			}
		}

		#endregion // PUBLIC_METHODS



		#region PRIVATE_METHODS

		private void OnTrackingFound()
		{
			// With includeInactive true, components on inactive children are collected too, along
			// with those on this object itself.
			Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
			Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            AudioSource[] audioSources = GetComponentsInChildren<AudioSource>(true);

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
			{
				component.enabled = true;
			}

			// Enable colliders:
			foreach (Collider component in colliderComponents)
			{
				component.enabled = true;
			}

            // Enable audio sources:
            foreach (var audioSource in audioSources)
            {
                audioSource.enabled = true;
            }

			// Tells listeners tracking was found, with the message name "ReqTrackingState" and
			// value "Found". The loss path sends "Lost".
			LantaVio.Core.SingletonObject<LantaVio.Message.MessageMng>.Instance.SendMessage("ReqTrackingState", "Found");

			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
		}


		private void OnTrackingLost()
		{
			Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
			Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            AudioSource[] audioSources = GetComponentsInChildren<AudioSource>(true);

            // Disable rendering:
            foreach (Renderer component in rendererComponents)
			{
				component.enabled = false;
			}

			// Disable colliders:
			foreach (Collider component in colliderComponents)
			{
				component.enabled = false;
			}

            // Disable audio sources:
            foreach (var audioSource in audioSources)
            {
                audioSource.enabled = false;
            }

            // focus mode
            bool setSuccess = CameraDevice.Instance.SetFocusMode(
                CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            // Continuous autofocus is requested again on every loss, as in Start and on each new
            // touch.
            Debug.Log("SetFocusMode setSuccess is : " + setSuccess);


			LantaVio.Core.SingletonObject<LantaVio.Message.MessageMng>.Instance.SendMessage("ReqTrackingState", "Lost");
			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		}

		#endregion // PRIVATE_METHODS
	}
}

namespace Vuforia
{
	public class DeviceTrackerBehaviour : DeviceTrackerAbstractBehaviour
	{
	}
}

namespace Vuforia
{
	public class DigitalEyewearBehaviour : DigitalEyewearAbstractBehaviour
	{
		#region STATIC_MEMBERS

		private static DigitalEyewearBehaviour mDigitalEyewearBehaviour = null;

		/// <summary>
		/// Searches the scene while the cached value is null, including after the cached object is
		/// destroyed. It returns null when no instance exists.
		/// </summary>
		public static DigitalEyewearBehaviour Instance{
			get{
				if (mDigitalEyewearBehaviour == null)
				{
					mDigitalEyewearBehaviour = FindObjectOfType<DigitalEyewearBehaviour>();
				}
				return mDigitalEyewearBehaviour;
			}
		}

		#endregion //STATIC_MEMBERS
	}
}

namespace Vuforia
{
	public class HideExcessAreaBehaviour : HideExcessAreaAbstractBehaviour
	{
	}
}

namespace Vuforia
{
	public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
	{
	}
}
