// Stands in for the Internet Reachability Verifier (a global component that checks the device really reaches the internet).
// It reports the network state the host sets (InternetReachabilityVerifier.Network, stand-in only), verified by default.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status { Offline, PendingVerification, Error, Mismatch, NetVerified }

    /// <summary>Stand-in only: the device's network state, as the host sets it.</summary>
    public static Status Network = Status.NetVerified;

    static InternetReachabilityVerifier() { Engine.Resetting += () => Network = Status.NetVerified; }

    /// <summary>
    /// Reports Network; no real check is done.
    /// </summary>
    public Status status { get { return Network; } }
}
