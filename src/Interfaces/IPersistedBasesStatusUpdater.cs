namespace Enterprise.Updater.Tasks.Interfaces
{
    /// <summary>
    ///     Updater for persisted data about bases. Bases stats are now saved to subset and to file with historical data
    /// </summary>
    public interface IPersistedBasesStatusUpdater
    {
        /// <summary>
        ///     Updates stats about bases in persisted storage
        /// </summary>
        void UpdateBasesStats(BasesStats basesStats);

        /// <summary>
        ///     Sets status of subset for update failed due to lack of license
        /// </summary>
        void SetUpdateFailedDueToLicenseViolationStatus();
    }
}
