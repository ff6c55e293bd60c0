/*
 * Supplies the localized texts for bases status notices: outdated bases, up-to-date bases, and an
 * email about outdated bases.
 */
namespace Enterprise.Updater.Tasks
{
    public interface IBasesStatusNotificationMessagesProvider
    {
        string GetBasesOutdated(string formattedBasesIssueDate);
        string GetBasesUpToDate(string formattedBasesIssueDate);
        string GetBasesOutdatedEmailSubject();
        string GetBasesOutdatedEmailBody(string formattedBasesIssueDate);
    }
}
