/*
 * A backuper variant that leaves storage files out of backup processing and processes all other
 * names.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class StorageAwareBasesBackuper : BasesBackuper
    {
        public StorageAwareBasesBackuper(BasesBackuperArguments arguments) : base(arguments)
        {
        }

        protected override bool ShouldFileBeProcessedCore([NullIsOk] string fileName)
        {
            // Example, with ordinal case-insensitive checks: "STRG01" and "Temp" are skipped;
            // "temp.dat" and "mystrg" are processed.
            var isStorage = fileName.StartsWith("strg", StringComparison.OrdinalIgnoreCase) || fileName.Equals("temp", StringComparison.OrdinalIgnoreCase);
            return !isStorage;
        }
    }
}
