/*
 * Wraps a bases backuper with a switch that can turn it into a no-op. While the switch is on,
 * backup and restore return at once and AreBasesModified reports false. Callers therefore see no
 * modified bases and nothing to restore. The flag starts cleared, so a new wrapper passes every
 * call through until it is disabled.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public class BasesBackuperDisablerWrapper : IBasesBackuper
    {
        private readonly IBasesBackuper _wrappedBasesBackuper;

        private bool _isDisabled;

        public BasesBackuperDisablerWrapper(IBasesBackuper wrappedBasesBackuper)
        {
            _wrappedBasesBackuper = wrappedBasesBackuper;
        }

        public void BackupBases()
        {
            if (_isDisabled) 
            {
                return;
            }

            _wrappedBasesBackuper.BackupBases();
        }

        public void RestoreBasesFromBackup()
        {
            if (_isDisabled)
            {
                return;
            }

            _wrappedBasesBackuper.RestoreBasesFromBackup();
        }

        public bool AreBasesModified()
        {
            if (_isDisabled)
            {
                return false;
            }

            return _wrappedBasesBackuper.AreBasesModified();
        }

        /// <summary>
        /// True disables and false re-enables; the setting lasts until the next call.
        /// </summary>
        public void DisableSmokeTester(bool isDisabled)
        {
            _isDisabled = isDisabled;
        }
    }
}
