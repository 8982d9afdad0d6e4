/*
 * Runs the review flow. Show opens the review prompt; confirming it opens the review request
 * modal, and cancelling it opens the feedback request modal. Each modal pushes itself onto the
 * group stack when shown. Closing either follow-up pops it and notifies the review handler.
 * Closing the prompt pops it, tries to close the group and resets the review handler's counter.
 */
using UnityEngine;

public class ReviewModalGroup : ModalGroup 
{
    public ReviewModal reviewModal;
    public ReviewRequestModal reviewRequestModal;
    public FeedbackRequestModal feedbackRequestModal;

	void Start () 
    {
        reviewModal.OnConfirm += OnReviewModalConfirm;
        reviewModal.OnCancel += OnReviewModalCancel;
        reviewModal.OnShow += OnReviewModalShow;
        reviewModal.OnClose += OnReviewModalClose;

        reviewRequestModal.OnShow += OnReviewRequestModalShow;
        // Both follow-ups share one close handler, since either one ends the review interaction
        // the same way.
        reviewRequestModal.OnClose += OnReview;

        feedbackRequestModal.OnShow += OnFeedbackRequestModalShow;
        feedbackRequestModal.OnClose += OnReview;
	}

    private void OnReviewModalShow()
    {
        QueueModal(reviewModal);
    }

    private void OnReviewModalClose()
    {
        DequeueModal();
        Close();
        Grid.reviewHandler.ResetCounter();
    }

    private void OnReviewRequestModalShow()
    {
        QueueModal(reviewRequestModal);
    }

    private void OnFeedbackRequestModalShow()
    {
        QueueModal(feedbackRequestModal);
    }

    private void OnReview()
    {
        DequeueModal();
        Grid.reviewHandler.OnReview();
    }

    public override void Show()
    {
        base.Show();
        reviewModal.Show();
    }

    public void OnReviewModalConfirm()
    {
        reviewRequestModal.Show();
    }

    public void OnReviewModalCancel()
    {
        feedbackRequestModal.Show();
    }
}
