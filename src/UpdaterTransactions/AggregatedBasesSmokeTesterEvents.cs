/*
 * Logged outcomes of the bases smoke test, with Information severity for success and Error
 * severity for failure.
 */
using Enterprise.Common.Logging;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public enum AggregatedBasesSmokeTesterEvents
    {
        [EventSeverity(EventSeverity.Information)]
        BasesSmokeTestSucceeded = 0,

        [EventSeverity(EventSeverity.Error)]
        BasesSmokeTestFailed = 1
    }
}
