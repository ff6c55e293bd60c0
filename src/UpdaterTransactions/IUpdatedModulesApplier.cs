using Enterprise.UpdaterFacade.UpdaterServices;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    /// <summary>
    /// The returned flag tells the caller whether a computer restart is required.
    /// </summary>
    public interface IUpdatedModulesApplier
    {
        /// <summary>
        /// Применяет обновления модулей, если требуется.
        /// </summary>
        /// <returns><value>true</value>, если для применения обновленных модулей требуется перезагрузка компьютера, и <value>false</value> - в противном случае.</returns>
        bool ApplyUpdatedModulesIfNeed(UpdateResult updateResult);
    }
}
