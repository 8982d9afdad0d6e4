/*
 * Builds a test scene with GameHolder.Build, adds the modal groups each test needs through the
 * callback, and then drives the ModalManager, the back key, the review handler and the permission
 * manager. Each test checks which modals are shown after every step. Some closes only take effect
 * after Engine.Step. Application.version, Analytics.Events, Application.OpenedURLs and
 * NoodlePermissionGranter are static fakes, so each test sets the values it reads.
 */
using System.Linq;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 5, jobs 7, 9 and 11: the modal manager, groups and modals, the review nag and the permission request.</summary>
    public class ModalTests : EngineTest
    {
        [Fact]
        public void ShowModal_QueuesGroupsPerCanvasOrder_AndTheBackKeyClosesTheTopGroupThenShowsTheNext()
        {
            NoCoinsWarningModal noCoins = null;
            ModalContainer container = null;
            // The callback wires the extra groups into the holder before the scene starts. The
            // locals are captured so the test can reach the modals afterwards.
            var h = GameHolder.Build(more =>
            {
                var group = more.Group<NoCoinsWarningModalGroup>(ModalGroupType.NoCoinsWarning);
                noCoins = group.noCoinsWarningModal = GameHolder.Modal<NoCoinsWarningModal>(group);
                group.usesCoinPanel = true;
                group.coinPanel = new GameObject("CoinPanel");
                container = GameHolder.Child<ModalContainer>(more.go);
                container.blocker = new GameObject("Blocker");
                container.baseModal = GameHolder.Modal<NoCoinsWarningModal>(container);
                // This group gets a canvas order of 20, so it sits above the order-10 groups used
                // here.
                var permission = more.Group<GrantPermissionModalGroup>(ModalGroupType.GrantPermission, 20);
                permission.grantPermissionInfoModal = GameHolder.Modal<GrantPermissionInfoModal>(permission);
            });
            var modals = h.Get<ModalManager>();
            // Both requests share the same order. The second waits in the queue behind the first
            // instead of replacing it.
            modals.ShowModal(ModalGroupType.InitialReward);
            modals.ShowModal(ModalGroupType.NoCoinsWarning);
            Assert.True(GameHolder.Shown(h.initialModal) && !GameHolder.Shown(noCoins) && modals.IsShowingModal());

            // The back key closes only the top group. The queued NoCoinsWarning group then appears
            // with its coin panel, because usesCoinPanel is set.
            GameHolder.Back();
            Assert.False(GameHolder.Shown(h.initialModal));
            Assert.True(GameHolder.Shown(noCoins) && modals.GetComponentInChildren<NoCoinsWarningModalGroup>().coinPanel.activeSelf);
            GameHolder.Back();
            Assert.False(GameHolder.Shown(noCoins) || modals.IsShowingModal());
            modals.ShowModal(ModalGroupType.GrantPermission); // a higher order shown and closed: the back key still reaches order 10
            GameHolder.Back();
            modals.ShowModal(ModalGroupType.InitialReward);
            GameHolder.Back();
            Assert.False(GameHolder.Shown(h.initialModal) || modals.IsShowingModal());

            // The container is driven directly, outside the manager. Showing it turns on both the
            // blocker and its base modal.
            container.Show();
            Assert.True(container.blocker.activeSelf && GameHolder.Shown(container.baseModal));
            container.baseModal.Close();
            // The close takes effect only after a step. Without it the blocker would still be
            // active when checked.
            Engine.Step();
            Assert.False(container.blocker.activeSelf || GameHolder.Shown(container.baseModal));
        }

        [Theory]
        [InlineData(true, "event_accept_review_nag")]
        [InlineData(false, "event_decline_review_nag")]
        public void ReviewNag_ShowsAtTheBootLimit_LeadsToRequestOrFeedback_AndClosingStoresTheReviewedVersion(bool accept, string answer)
        {
            ReviewModalGroup group = null;
            Application.version = "1.4";
            var h = GameHolder.Build(more =>
            {
                group = more.Group<ReviewModalGroup>(ModalGroupType.Review);
                group.reviewModal = GameHolder.Modal<ReviewModal>(group);
                group.reviewRequestModal = GameHolder.Modal<ReviewRequestModal>(group);
                group.feedbackRequestModal = GameHolder.Modal<FeedbackRequestModal>(group);
                var review = more.Get<ReviewHandler>();
                // With accept, a boot limit of 1 shows the nag at startup. With decline, the limit
                // of 5 is not reached, so the machine-use limit of 1 triggers it on the exit event
                // instead.
                review.maxGameBootCount = accept ? 1 : 5;   // declining, the nag comes from a machine use instead
                review.willCheckMachineUse = true; review.maxMachineUseCount = 1;
            });
            if (!accept) EventManager.Instance.TriggerEvent(new OnExitGameMachineEvent());
            Assert.True(GameHolder.Shown(group.reviewModal));
            // The test expects the boot count to read zero once the nag is shown.
            Assert.Equal(0, h.Save.BootCount);
            // Confirm leads to the review request and Cancel leads to the feedback request.
            if (accept) group.reviewModal.Confirm(); else group.reviewModal.Cancel();
            BaseModal next = accept ? group.reviewRequestModal : group.feedbackRequestModal;
            Assert.True(GameHolder.Shown(next));
            next.Confirm();
            next.Close();
            Engine.Step();
            // Only the accept path opens a store page. The feedback path opens no URL.
            Assert.Equal(accept ? new[] { "market://details?id=com.example.gameapp" } : new string[0], Application.OpenedURLs);
            // Closing stores the version set above, "1.4", as the reviewed one.
            Assert.Equal("1.4", h.Save.ReviewedVersion);
            // Exactly two analytics events are expected, in this order: the show event, then the
            // answer for this row.
            Assert.Equal(new[] { "event_show_review_nag", answer }, Analytics.Events.Select(e => e.name));
        }

        [Fact]
        public void PermissionRequest_ShowsItsGroup_AsksTheDeviceOnConfirm_OrOpensTheSettings_ThenFinishes()
        {
            GrantPermissionInfoModal info = null;
            var h = GameHolder.Build(more =>
            {
                var group = more.Group<GrantPermissionModalGroup>(ModalGroupType.GrantPermission);
                info = group.grantPermissionInfoModal = GameHolder.Modal<GrantPermissionInfoModal>(group);
            });
            var permissions = h.Get<GrantPermissionManager>();
            int finished = 0;
            permissions.OnPermissionModeFinished += () => finished++;
            // With the dialog unavailable, confirming opens the device settings. Permission stays
            // ungranted, but the finished event still fires once.
            NoodlePermissionGranter.CanShowDialog = false;
            permissions.RequestPermission();
            info.Confirm();
            Engine.Step();
            Assert.Equal((false, 1, 1), (permissions.HasWritePermission(), NoodlePermissionGranter.SettingsOpened, finished));

            NoodlePermissionGranter.CanShowDialog = true;
            // The second request shows the info modal again. Confirming with the dialog available
            // grants write permission, the finished count rises to 2 and no modal is left open.
            permissions.RequestPermission();
            Assert.True(GameHolder.Shown(info));
            info.Confirm();
            Engine.Step();
            Assert.Equal((true, 2), (permissions.HasWritePermission(), finished));
            Assert.False(h.Get<ModalManager>().IsShowingModal());
        }
    }
}
