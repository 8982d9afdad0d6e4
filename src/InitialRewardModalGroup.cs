/*
 * Single-modal group for the initial reward. The modal's show pushes it onto the group stack, and
 * its close pops it and closes the group, which can finish once the stack is empty.
 */
using UnityEngine;

public class InitialRewardModalGroup : ModalGroup 
{
    public InitialRewardModal initialRewardModal;

	// Use this for initialization
	void Start () 
    {
        initialRewardModal.OnShow += OnRewardModalShow;
        initialRewardModal.OnClose += OnRewardModalClose;
	}

    private void OnRewardModalShow()
    {
        QueueModal(initialRewardModal);
    }

    private void OnRewardModalClose()
    {
        DequeueModal();
        Close();
    }

    public override void Show()
    {
        base.Show();
        initialRewardModal.Show();
    }
}
