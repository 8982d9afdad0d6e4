/*
 * Coordinates the settings modal and its three sub-modals within one modal group. Each modal's
 * show event queues it and each close event dequeues it. Show opens the group and then the
 * settings modal. Closing the settings modal closes the whole group. Closing the remove-ads modal
 * also toggles restore purchases on the settings modal.
 */
using UnityEngine;

public class SettingsModalGroup : ModalGroup 
{
    public SettingsModal settingsModal;
    public RemoveAdsModal removeAdsModal;
    public LanguageModal languageModal;
    public BaseModal confirmationModal;

	// Use this for initialization
	void Start () 
    {
        settingsModal.OnShow += OnSettingsModalShow;
        settingsModal.OnClose += OnSettingsModalClose;

        removeAdsModal.OnShow += OnRemoveAdsModalShow;
        removeAdsModal.OnClose += OnRemoveAdsModalClose;

        languageModal.OnShow += OnLanguageModalShow;
        languageModal.OnClose += OnLanguageModalClose;

        confirmationModal.OnShow += OnConfirmationModalShow;
        confirmationModal.OnClose += OnConfirmationModalClose;
	}

    private void OnConfirmationModalShow()
    {
        QueueModal(confirmationModal);
    }

    private void OnConfirmationModalClose()
    {
        DequeueModal();
    }

    private void OnSettingsModalShow()
    {
        QueueModal(settingsModal);
    }

    private void OnSettingsModalClose()
    {
        DequeueModal();
        // The settings modal is the root of this group, so closing it ends the group.
        Close();
    }

    private void OnRemoveAdsModalShow()
    {
        QueueModal(removeAdsModal);
    }

    private void OnRemoveAdsModalClose()
    {
        DequeueModal();
        settingsModal.ToggleRestorePurchases();
    }

    private void OnLanguageModalShow()
    {
        QueueModal(languageModal);
    }

    private void OnLanguageModalClose()
    {
        DequeueModal();
    }

    public override void Show()
    {
        base.Show();
        // The group is shown first; the settings modal's OnShow handler then queues it.
        settingsModal.Show();
    }
}
