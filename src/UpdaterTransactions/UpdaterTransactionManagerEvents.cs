/*
 * Log events that UpdaterTransactionManager writes when a transaction starts, commits or is rolled
 * back.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public enum UpdaterTransactionManagerEvents
    {
        TransactionStarted = 0,
        TransactionCommited = 1,
        TransactionRollbacked = 2
    }
}
