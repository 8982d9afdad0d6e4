/*
 * Wraps the no-coins warning modal. Show pushes the modal onto the group stack before opening it,
 * instead of waiting for the modal's show event. The modal's close pops it and closes the group.
 */
using UnityEngine;

public class NoCoinsWarningModalGroup : ModalGroup 
{
    public NoCoinsWarningModal noCoinsWarningModal;

	// Use this for initialization
	void Start () 
    {
        noCoinsWarningModal.OnShow += OnNoCoinsWarningModalShow;
        noCoinsWarningModal.OnClose += OnNoCoinsWarningModalClose;
	}

    private void OnNoCoinsWarningModalShow()
    {

    }

    private void OnNoCoinsWarningModalClose()
    {
        DequeueModal();
        Close();
    }

    public override void Show()
    {
        base.Show();
        QueueModal(noCoinsWarningModal);
        noCoinsWarningModal.Show();
    }
}
