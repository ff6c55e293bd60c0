/*
 * Log event code with a single member, for an engine reload.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public enum UpdaterOutprocControllersReloadManagerEvents
    {
        EngineReloaded = 0
    }
}
