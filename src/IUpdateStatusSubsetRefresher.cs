namespace Enterprise.Updater.Tasks
{
    /// <summary>
    /// Refreshes the bases status stored in the configuration subset.
    /// </summary>
    public interface IUpdateStatusSubsetRefresher
    {
        /// <summary>
        /// This method updates subset (via notifying counter) about bases status
        /// </summary>
        void UpdateBasesStatus();
    }
}
