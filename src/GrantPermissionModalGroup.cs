/*
 * Wraps the permission info modal in a modal group. The modal's show event pushes it onto the
 * group's stack. Its close event pops it, closes the group and ends permission mode on the shared
 * permission manager.
 */
using UnityEngine;

public class GrantPermissionModalGroup : ModalGroup 
{
    public GrantPermissionInfoModal grantPermissionInfoModal;

	// Use this for initialization
	void Start () 
    {
        grantPermissionInfoModal.OnShow += OnGrantPermissionInfoModalShow;
        grantPermissionInfoModal.OnClose += OnGrantPermissionInfoModalClose;
	}

    private void OnGrantPermissionInfoModalShow()
    {
        QueueModal(grantPermissionInfoModal);
    }

    private void OnGrantPermissionInfoModalClose()
    {
        DequeueModal();
        Close();
        Grid.grantPermissionManager.PermissionModeFinish ();
    }

    public override void Show()
    {
        base.Show();
        grantPermissionInfoModal.Show();
    }
}
