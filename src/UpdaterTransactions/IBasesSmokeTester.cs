/*
 * Contract for a single call that runs a smoke test over the bases.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public interface IBasesSmokeTester
    {
        void PerformBasesSmokeTest();
    }
}
