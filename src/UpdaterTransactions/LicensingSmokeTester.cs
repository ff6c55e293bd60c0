/*
 * Checks licensing after an update. It refreshes the bases status and the licensing status, then
 * reads the licensing information. Only an invalid signature fails the test, and it is reported as
 * an UpdaterException with the InvalidBases result code, the same code the aggregated smoke tester
 * uses. Any other invalidity reason lets the test pass.
 */
using Enterprise.Common.Licensing;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Pelnelix.Interfaces.Licensing;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class LicensingSmokeTester : IBasesSmokeTester
    {
        private readonly IUpdateStatusSubsetRefresher _updateStatusSubsetRefresher;
        private readonly ILicensingStatusRefresher _licensingStatusRefresher;
        private readonly ILicensingStatusProvider _licensingStatusProvider;

        public LicensingSmokeTester(IUpdateStatusSubsetRefresher updateStatusSubsetRefresher, ILicensingStatusRefresher licensingStatusRefresher, ILicensingStatusProvider licensingStatusProvider)
        {
            _updateStatusSubsetRefresher = updateStatusSubsetRefresher;
            _licensingStatusRefresher = licensingStatusRefresher;
            _licensingStatusProvider = licensingStatusProvider;
        }

        public void PerformBasesSmokeTest()
        {
            _updateStatusSubsetRefresher.UpdateBasesStatus();

            // The licensing status is refreshed before it is read, so the check sees the state
            // after the bases status update and not an earlier one.
            _licensingStatusRefresher.RefreshLicensingStatus();
            var licensingStatus = _licensingStatusProvider.GetLicensingStatusInfo();

            if (licensingStatus.InvalidityReason == InvalidityReason.InvalidSignature)
            {
                throw new UpdaterException(UpdateResultCode.InvalidBases, "License blacklists are invalid");
            }
        }
    }
}
