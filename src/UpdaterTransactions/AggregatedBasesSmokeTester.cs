/*
 * Runs every registered smoke tester in turn and logs success or failure under the tester's
 * runtime type name. An exception from a tester is logged as a failure. The handler then throws an
 * UpdaterException with the InvalidBases result code and the original exception as its inner
 * exception.
 */
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class AggregatedBasesSmokeTester : IBasesSmokeTester
    {
        private readonly IBasesSmokeTester[] _basesSmokeTesters;
        private readonly IComponentLogger<AggregatedBasesSmokeTesterEvents> _componentLogger;

        public AggregatedBasesSmokeTester(IBasesSmokeTester[] basesSmokeTesters, IComponentLogger<AggregatedBasesSmokeTesterEvents> componentLogger)
        {
            _basesSmokeTesters = basesSmokeTesters;
            _componentLogger = componentLogger;
        }

        public void PerformBasesSmokeTest()
        {
            foreach (IBasesSmokeTester currentBasesSmokeTester in _basesSmokeTesters)
            {
                // Success is logged only after the tester returns, so a throwing tester gets only
                // the failure entry.
                ExceptionHandling.CriticalExceptionSafeHandle(
                    () =>
                    {
                        currentBasesSmokeTester.PerformBasesSmokeTest();
                        _componentLogger.Write(currentBasesSmokeTester.GetType().Name, AggregatedBasesSmokeTesterEvents.BasesSmokeTestSucceeded);
                    },
                    exception =>
                    {
                        _componentLogger.Write(currentBasesSmokeTester.GetType().Name, AggregatedBasesSmokeTesterEvents.BasesSmokeTestFailed);
                        throw new UpdaterException(UpdateResultCode.InvalidBases, "Bases smoke test failed", exception);
                    });
            }
        }
    }
}
