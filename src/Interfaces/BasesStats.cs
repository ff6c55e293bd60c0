/*
 * Immutable snapshot of bases state after an update. It holds an optional issue date, black-list
 * file names, the last result code and a report text.
 */
using System;
using System.Collections.Generic;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks.Interfaces
{
    public sealed class BasesStats
    {
        /// <summary>
        /// Stores the arguments as given, with no null checks, so the file-name sequence is
        /// whatever enumerable the caller passed.
        /// </summary>
        public BasesStats(DateTime? issueDate, IEnumerable<string> blackListFileNames, UpdateResultCode lastOperationResult, string updateReport)
        {
            IssueDate = issueDate;
            BlackListFileNames = blackListFileNames;
            LastOperationResult = lastOperationResult;
            UpdateReport = updateReport;
        }

        public DateTime? IssueDate { get; }

        public IEnumerable<string> BlackListFileNames { get; }

        public UpdateResultCode LastOperationResult { get; }

        public string UpdateReport { get; }
    }
}
