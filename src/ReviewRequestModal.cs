/*
 * After the base confirm, opens the app's store listing through a market URL.
 */
using UnityEngine;

public class ReviewRequestModal : BaseModal 
{
    public override void Confirm ()
    {
        base.Confirm ();

        Application.OpenURL("market://details?id=com.example.gameapp");
    }
}
