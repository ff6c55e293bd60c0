/*
 * Log event codes for backing up bases and for restoring them from that backup.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public enum BasesBackuperEvents
    {
        BasesWereBackuped = 0,
        BasesWereRestoredFromBackup = 1
    }
}
