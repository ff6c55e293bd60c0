/*
 * Checks the engine after an update by asking the status provider whether the engine is in normal
 * mode, and throws BadEngineStatusException if it is not, so the update counts as failed.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using Enterprise.Common;
    using Enterprise.Common.Scanning;

    public sealed class ScannerBasesSmokeTester : IBasesSmokeTester
    {
        [NotNull]
        private readonly IEngineStatusProvider _engineStatusProvider;

        public ScannerBasesSmokeTester([NotNull] IEngineStatusProvider engineStatusProvider)
        {
            this._engineStatusProvider = engineStatusProvider;
        }

        public void PerformBasesSmokeTest()
        {
            if (!this._engineStatusProvider.CheckEngineIsInNormalMode())
            {
                throw new BadEngineStatusException();
            }
        }
    }
}
