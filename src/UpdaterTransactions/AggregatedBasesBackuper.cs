/*
 * Combines several bases backupers into one, so each backup and restore call reaches every inner
 * backuper in array order.
 */
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Logging;
using System.Linq;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public class AggregatedBasesBackuper : IBasesBackuper
    {
        private readonly IBasesBackuper[] _basesBackupers;

        public AggregatedBasesBackuper(IBasesBackuper[] basesBackupers)
        {
            _basesBackupers = basesBackupers;
        }

        public void BackupBases()
        {
            _basesBackupers.ForEach(basesBackuper => basesBackuper.BackupBases());
        }

        public void RestoreBasesFromBackup()
        {
            _basesBackupers.ForEach(basesBackuper => basesBackuper.RestoreBasesFromBackup());
        }

        public bool AreBasesModified()
        {
            // Any stops at the first backuper that reports modification, so later ones are not
            // queried; an empty array yields false.
            return _basesBackupers.Any(basesBackuper => basesBackuper.AreBasesModified());
        }
    }
}
