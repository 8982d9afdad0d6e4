/*
 * Publish/subscribe hub keyed by signal name. Receivers register under a name, and Publish calls
 * each of them in the order they registered. Clear empties a signal's list but keeps its key. The
 * Instance and the dictionary are assigned only in Start, so a call made before this object's
 * Start finds no instance or a null dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Signals
{
    public class SignalManager : MonoBehaviour
    {
        private static SignalManager instance;
        private Dictionary<string,List<SignalReceiver> > signalReceivers;

        public static SignalManager Instance { get { return instance; } }

        private void Start()
        {
            instance = this;
            signalReceivers = new Dictionary<string, List<SignalReceiver>>();
        }

        public void Publish(string signal)
        {
            // Publishing a name that has no registrations does nothing.
            if (!signalReceivers.ContainsKey (signal))
                return;

            // A receiver that registers or clears under this same signal while it is being
            // published changes the list during the foreach loop, and List enumeration then throws
            // InvalidOperationException.
            foreach (SignalReceiver receiver in signalReceivers[signal])
            {
                receiver ();
            }
        }

        public void Register( string signal, SignalReceiver receiver )
        {
            if (!signalReceivers.ContainsKey (signal))
                signalReceivers.Add (signal, new List<SignalManager.SignalReceiver> ());

            // Duplicates are kept, so a receiver registered twice is called twice per publish.
            signalReceivers [signal].Add (receiver);
        }

        public void Clear( string signal )
        {
            if (!signalReceivers.ContainsKey (signal))
                return;
            
            signalReceivers[signal].Clear();
        }


        public delegate void SignalReceiver();
    }
}
