/*
 * Supplies descriptions of the modules taking part in an update; UpdatingModulesProvider
 * implements it.
 */
using System.Collections.Generic;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public interface IUpdatingModulesProvider
    {
        IEnumerable<ModuleDescription> GetModuleNames();
    }
}
