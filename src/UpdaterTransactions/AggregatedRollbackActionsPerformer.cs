/*
 * Groups several rollback performers, so one call to DoActionsOnRollback triggers each of them in
 * the order it was given.
 */
using Enterprise.Common;
using Enterprise.Common.Collections;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class AggregatedRollbackActionsPerformer : IRollbackActionsPerformer
    {
        private readonly System.Collections.Generic.IEnumerable<IRollbackActionsPerformer> _rollbackActions;

        public AggregatedRollbackActionsPerformer(IRollbackActionsPerformer[] rollbackActions)
        {
            // The array is guard-checked for null before it is stored, so DoActionsOnRollback can
            // enumerate it directly.
            AdvancedGuard.CheckValuesNotNull(new { rollbackActions });

            _rollbackActions = rollbackActions;
        }

        public void DoActionsOnRollback()
        {
            _rollbackActions.ForEach(action => action.DoActionsOnRollback());
        }
    }
}
