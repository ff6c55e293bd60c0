/*
 * A smoke tester whose test does nothing and so never fails.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class BasesSmokeTesterStub : IBasesSmokeTester
    {
        public void PerformBasesSmokeTest()
        {
        }
    }
}
