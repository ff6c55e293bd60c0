/*
 * Hook that UpdaterTransactionManager calls after a rollback in which the bases had been modified.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public interface IRollbackActionsPerformer
    {
        void DoActionsOnRollback();
    }
}
