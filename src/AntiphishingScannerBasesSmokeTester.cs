/*
 * Checks, after a bases update, that the engine is running in normal mode by asking the engine
 * status provider, and throws BadEngineStatusException if it is not.
 */
using Enterprise.Common.Scanning;

namespace Enterprise.Updater.Tasks
{
    public sealed class AntiphishingScannerBasesSmokeTester : UpdaterTransactions.IBasesSmokeTester
    {
		public AntiphishingScannerBasesSmokeTester(IEngineStatusProvider engineStatusProvider)
        {
            _engineStatusProvider = engineStatusProvider;
        }

        public void PerformBasesSmokeTest()
        {
            TestEngineFunctionalityAfterUpdate();
        }

        private void TestEngineFunctionalityAfterUpdate()
        {
            // The status is read fresh on every call, so each smoke test checks the engine state
            // as it is after that update.
            bool engineInNormalMode = _engineStatusProvider.CheckEngineIsInNormalMode();

			if (!engineInNormalMode)
                throw new BadEngineStatusException();
        }

        private readonly IEngineStatusProvider _engineStatusProvider;
    }
}
