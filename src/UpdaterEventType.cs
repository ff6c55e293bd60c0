/*
 * Event codes for the updater's component logger: update failed and update restored.
 */
namespace Enterprise.Updater.Tasks
{
    public enum UpdaterEventType
    {
        UpdateFailed = 0,
        UpdateRestored = 1
    }
}
