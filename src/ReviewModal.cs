/*
 * Review prompt modal that keeps the base behaviour for show, confirm, cancel and close. After
 * each of these it sends one custom analytics event tagged with the app version, so the four
 * outcomes can be counted separately.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class ReviewModal : BaseModal 
{
    public override void Show()
    {
        base.Show();

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        // Each event carries only the version string from Application.version, so responses can be
        // compared across builds.
        eventData.Add ("version", Application.version);
        Analytics.CustomEvent ("event_show_review_nag", eventData);
    }

    public override void Confirm ()
    {
        base.Confirm ();

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add ("version", Application.version);
        Analytics.CustomEvent ("event_accept_review_nag", eventData);
    }

    public override void Cancel ()
    {
        base.Cancel ();

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add ("version", Application.version);
        Analytics.CustomEvent ("event_decline_review_nag", eventData);
    }

    public override void Close ()
    {
        base.Close ();

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add ("version", Application.version);
        Analytics.CustomEvent ("event_close_review_nag", eventData);
    }
}
