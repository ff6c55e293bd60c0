namespace Enterprise.Updater.Tasks
{
    /// <summary>
    ///     Interface for objects that provide basis issue date
    /// </summary>
    public interface IBasesIssueDateProvider
    {
        /// <summary>
        /// Formatted basis issue date
        /// </summary>
        string GetFormattedBasesIssueDate();
    }
}
