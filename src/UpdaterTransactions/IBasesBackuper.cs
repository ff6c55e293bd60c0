/*
 * UpdaterTransactionManager backs up on begin, and on rollback restores only when AreBasesModified
 * returns true.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public interface IBasesBackuper
    {
        void BackupBases();
        void RestoreBasesFromBackup();
        bool AreBasesModified();
    }
}
