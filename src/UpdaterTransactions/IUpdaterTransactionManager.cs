using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    /// <summary>
    /// Производит управление обновлением
    /// </summary>
    public interface IUpdaterTransactionManager
    {
        /// <summary>
        /// Регистрирует начало транзакции
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Регистрирует успешное завершение обновления
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Производит откат транзакции в случае некорректного обновления
        /// </summary>
        /// <param name="resultCode">Код ошибки, с которой прошло крайнее обновление</param>
        void RollbackUncompletedTransaction(UpdateResultCode resultCode);
    }
}
