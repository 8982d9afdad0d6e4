/*
 * Handles the write-permission flow: RequestPermission only opens a modal, DeviceRequestPermission
 * goes to the platform, and PermissionModeFinish tells subscribers the flow is over.
 */
using System;
using UnityEngine;

public class GrantPermissionManager : MonoBehaviour
{
	Action _onPermissionModeFinished;
	public event Action OnPermissionModeFinished
	{
		add {
			// Removing before adding keeps each handler subscribed at most once, so subscribing
			// twice still fires it once.
			_onPermissionModeFinished -= value;
			_onPermissionModeFinished += value;
		}
		remove {
			_onPermissionModeFinished -= value;
		}
	}

	public void PermissionModeFinish()
	{
        if(_onPermissionModeFinished != null ){
            _onPermissionModeFinished();
        }
	}

    NoodlePermissionGranter.NoodleAndroidPermission writePermission;
    public bool HasWritePermission()
    {
		return NoodlePermissionGranter.CheckPermission(writePermission);
    }

	public void RequestPermission()
    {
		print ("Requesting write permission...");

		ShowGrantPermission();
    }

	public void DeviceRequestPermission()
    {
		// When no rationale can be shown, requesting again is not attempted; the user is sent to
		// the app's settings page instead.
		if (NoodlePermissionGranter.CanShowRationale(writePermission)) {
			NoodlePermissionGranter.GrantPermission(writePermission);
		} else {
			NoodlePermissionGranter.RedirectToAppSettings();
		}
    }

    void ShowGrantPermission()
    {
        Grid.modalManager.ShowModal(ModalGroupType.GrantPermission);
    }
	
}
