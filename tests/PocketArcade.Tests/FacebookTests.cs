/*
 * Checks FacebookManager's initialize, log-in, log-out and Graph fetches, and how PlayFabManager
 * follows those log-ins. Scene builds a holder with a FacebookManager that does not initialize on
 * Awake, a NetworkManager and any extra component types. It also turns off PlayFabManager's log-in
 * on start, so each test decides when to log in. The first test records every event and callback
 * in one ordered list; the second waits on each asynchronous fetch through a local helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Monetization;
using Lanretor.Network;
using Lanretor.PlayFab;
using Lanretor.Social;
using PlayFab;
using UnityEngine;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 4, job 5: FacebookManager over the Facebook stand-in, and PlayFabManager following its log-in and log-out.</summary>
    public class FacebookTests : EngineTest
    {
        FacebookManager fm;
        PlayFabManager pm;

        void Scene(params Type[] more)
        {
            Engine.Build(() =>
            {
                var go = new GameObject("_holder");
                fm = go.AddComponent<FacebookManager>();
                // Init is left to the test so the Initialized event and its callback can be
                // observed.
                fm.initOnAwake = false;
                go.AddComponent<NetworkManager>();
                foreach (Type t in more) go.AddComponent(t);
                pm = go.GetComponent<PlayFabManager>();
                // pm stays null unless PlayFabManager is among the extra types.
                if (pm != null) pm.logInOnStart = false;
            });
        }

        [Fact]
        public void InitLogInAndLogOut_RaiseTheirEventsAndCallbacks_AndPlayFabLinksThenReturnsToTheDevice()
        {
            Scene(typeof(SharedConfiguration), typeof(PurchaseManager), typeof(DataManager), typeof(PlayFabManager));
            var seen = new List<string>();
            fm.Initialized += m => seen.Add("init");
            fm.LoggedInWithReadPermissions += (m, r) => seen.Add("read");
            fm.FailedToLogInWithReadPermissions += (m, r) => seen.Add(r.Cancelled ? "read cancelled" : "read failed");
            fm.LoggedInWithPublishPermissions += (m, r) => seen.Add("publish");
            fm.FailedToLogInWithPublishPermissions += (m, r) => seen.Add("publish failed: " + r.Error);
            fm.LoggedOut += m => seen.Add("out");
            fm.Init(m => seen.Add("init callback"));
            Engine.Step(2);
            // A second Init still runs its callback but, per the expected list, raises no second
            // init event.
            fm.Init(m => seen.Add("again"));
            Assert.False(fm.HasReadPermissions || fm.HasPermission("email")); // no one logged in
            pm.LogIn();
            Assert.True(Engine.RunUntil(() => pm.IsLoggedIn, 5f));
            string device = pm.PlayFabId;

            // The next log-in is cancelled, so only the failure event with Cancelled set and the
            // error callback fire.
            FB.CancelNextLogIn = true;
            fm.LogInWithReadPermissions(null, (m, r) => seen.Add("read error callback"));
            Engine.Step();
            // The publish log-in fails with this error text, which reaches the failure event.
            FB.NextLogInError = "denied";
            fm.LogInWithPublishPermissions();
            Engine.Step(2);
            fm.LogInWithReadPermissions((m, r) => seen.Add("read callback"), null);
            // A successful read log-in gives PlayFab a Facebook id while keeping the device's
            // PlayFab id.
            Assert.True(Engine.RunUntil(() => !string.IsNullOrEmpty(pm.FacebookId), 5f));
            Assert.Equal(device, pm.PlayFabId); // linked to the device's account
            Assert.True(fm.HasReadPermissions && !fm.HasPublishPermissions && fm.HasPermission("email"));
            fm.LogInWithPublishPermissions((m, r) => seen.Add("publish callback"), null);
            Engine.Step(2);
            Assert.True(fm.HasPublishPermissions);

            fm.LogOut(m => seen.Add("out callback"));
            // LogOut finishes asynchronously: right after the call the manager still reports a
            // log-in.
            Assert.True(fm.IsLoggedIn);
            Assert.True(Engine.RunUntil(() => seen.Contains("out callback"), 5f));
            // After log-out PlayFab logs in again under a different id and clears its Facebook id.
            Assert.True(Engine.RunUntil(() => pm.IsLoggedIn && pm.PlayFabId != device, 5f)); // the device was unlinked: a new device account
            Assert.Equal("", pm.FacebookId);
            // The full order of events and callbacks; each event precedes its own callback.
            Assert.Equal(new[] { "init", "init callback", "again", "read cancelled", "read error callback", "publish failed: denied", "read", "read callback", "publish", "publish callback", "out", "out callback" }, seen);
        }

        [Fact]
        public void PicturesAndFriends_ComeFromTheGraph_AndAFriendsPhotoIsCachedForDays()
        {
            string invitePicture = Path.Combine(DataRoot, "inv.png");
            Directory.CreateDirectory(DataRoot);
            File.WriteAllBytes(invitePicture, new Texture2D(12, 12).EncodeToPNG());
            FB.LogInUser("fb-me", "Me");
            FB.Users["fb-me"].Picture = new Texture2D(20, 20).EncodeToPNG();
            FB.Users["fb-me"].Friends.Add("fb-fay");
            FB.Users["fb-me"].InvitableFriends.Add("inv-1");
            FB.Users["fb-fay"] = new FB.User { Id = "fb-fay", Name = "Fay", Picture = new Texture2D(40, 40).EncodeToPNG() };
            FB.Users["inv-1"] = new FB.User { Id = "inv-1", Name = "Ivy", PictureURL = invitePicture };
            Scene();
            // Wait starts an asynchronous call, captures its one result and fails unless it
            // arrives within five simulated seconds; T is a reference type so null means not yet.
            T Wait<T>(Action<Action<T>> call) where T : class { T got = null; call(x => got = x); Assert.True(Engine.RunUntil(() => got != null, 5f)); return got; }

            Assert.Equal(20, Wait<IGraphResult>(done => fm.FetchPictureForCurrentUser(20, 20, false, FacebookPictureType.Normal, r => done(r))).Texture.width);
            Assert.Equal(20, Wait<Texture2D>(done => fm.FetchPictureForCurrentUser(20, 20, FacebookPictureType.Square, (m, t) => done(t))).width);
            // A user with no Graph entry yields an error containing Unsupported through the error
            // callback.
            Assert.Contains("Unsupported", Wait<string>(done => fm.FetchPicture("fb-nobody", 9, 9, FacebookPictureType.Small, null, (m, e) => done(e))));

            FacebookFriend fay = Wait<List<FacebookFriend>>(done => fm.FetchFriendsForCurrentUser((m, f) => done(f))).Single();
            Assert.Equal(("fb-fay", "Fay"), (fay.id, fay.name));
            Assert.Equal(40, Wait<Texture2D>(done => fm.FetchPicture(fay, 40, 40, (m, t) => done(t))).width);
            // Fay's picture becomes 99 pixels, yet the next fetch still returns 40, the photo kept
            // from the first fetch.
            FB.Users["fb-fay"].Picture = new Texture2D(99, 99).EncodeToPNG();
            Assert.Equal(40, Wait<Texture2D>(done => fm.FetchPicture(fay, 40, 40, (m, t) => done(t))).width); // the cached photo

            FacebookInvitableFriend ivy = Wait<List<FacebookInvitableFriend>>(done => fm.FetchInvitableFriendsForCurrentUser((m, f) => done(f))).Single();
            Assert.Equal(("Ivy", invitePicture), (ivy.name, ivy.pictureURL));
            // An invitable friend's picture is loaded from its pictureURL, here the 12-pixel file
            // in the data folder.
            Assert.Equal(12, Wait<Texture2D>(done => fm.FetchPicture(ivy, (m, t) => done(t))).width);
        }
    }
}
