/*
 * A transaction manager whose begin, commit and rollback all return at once with no effect.
 */
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class NothingDoingTransactionManager : IUpdaterTransactionManager
    {
        public void BeginTransaction()
        {
        }

        public void CommitTransaction()
        {
        }

        public void RollbackUncompletedTransaction(UpdateResultCode resultCode)
        {
        }
    }
}
