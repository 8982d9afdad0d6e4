/*
 * String constants that name dozer coin signals, matching the string keys that SignalManager
 * takes.
 */
namespace Signals
{
    public class GenericSignals
    {
        public const string DOZER_COIN_ADDED = "DozerCoinAdded";
        public const string DOZER_COIN_REMOVED = "DozerCoinRemoved";
    }
}
