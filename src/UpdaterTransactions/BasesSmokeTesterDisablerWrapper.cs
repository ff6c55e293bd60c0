/*
 * Wraps a smoke tester with a switch: while it is on, PerformBasesSmokeTest returns without
 * testing. Because no exception is thrown, callers see a passed test. The flag starts cleared, and
 * DisableSmokeTester turns it on or off.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class BasesSmokeTesterDisablerWrapper : IBasesSmokeTester
    {
        private readonly IBasesSmokeTester _wrappedSmokeTester;
        private bool _isDisabled;

        public BasesSmokeTesterDisablerWrapper(IBasesSmokeTester wrappedSmokeTester)
        {
            _wrappedSmokeTester = wrappedSmokeTester;
        }

        public void PerformBasesSmokeTest()
        {
            if (_isDisabled)
            {
                return;
            }

            _wrappedSmokeTester.PerformBasesSmokeTest();
        }

        public void DisableSmokeTester(bool isDisabled)
        {
            _isDisabled = isDisabled;
        }
    }
}
