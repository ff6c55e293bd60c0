/*
 * Root object that UpdatingModulesProvider deserializes from UpdatingModules.xml; a null Modules
 * array is treated as empty.
 */
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public class UpdatingModules
    {
        public ModuleDescription[] Modules { get; set; }
    }
}
