/*
 * Lists update modules by reading descriptions from UpdatingModules.xml in the bases directory and
 * appending a fixed set of modules given at construction.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.XmlSerialization;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class UpdatingModulesProvider : IUpdatingModulesProvider
    {
        private const string UpdatingModulesFileName = "UpdatingModules.xml";
        private readonly IXmlSerializerProvider _xmlSerializerProvider;
        private readonly ModuleDescription[] _alwaysProvidedModules;
        private readonly string _pathToUpdatingModulesFile;

        /// <summary>
        /// The alwaysProvidedModules are appended after the file entries on every call; when none
        /// are passed, they form an empty array.
        /// </summary>
        public UpdatingModulesProvider(IXmlSerializerProvider xmlSerializerProvider, string basesPath, params ModuleDescription[] alwaysProvidedModules)
        {
            _xmlSerializerProvider = xmlSerializerProvider;
            _alwaysProvidedModules = alwaysProvidedModules;
            _pathToUpdatingModulesFile = Path.Combine(basesPath, UpdatingModulesFileName);
        }

        public IEnumerable<ModuleDescription> GetModuleNames()
        {
            // The file is read on each call, not cached, and duplicates are kept: a module listed
            // in both sources is returned twice.
            return GetModuleNamesFromFile(_pathToUpdatingModulesFile).Concat(_alwaysProvidedModules);
        }

        /// <summary>
        /// Factory whose single always-provided module is CryptoSllModule; the next factory uses
        /// CryptoSll64Module instead.
        /// </summary>
        public static UpdatingModulesProvider CreateProviderWithCryptoSslModule(IXmlSerializerProvider xmlSerializerProvider, string basesPath)
        {
            return new UpdatingModulesProvider(xmlSerializerProvider, basesPath, ModuleDescription.CryptoSllModule);
        }

        public static UpdatingModulesProvider CreateProviderWithCryptoSsl64Module(IXmlSerializerProvider xmlSerializerProvider, string basesPath)
        {
            return new UpdatingModulesProvider(xmlSerializerProvider, basesPath, ModuleDescription.CryptoSll64Module);
        }

        private IEnumerable<ModuleDescription> GetModuleNamesFromFile(string sourceFile)
        {
            var serializer = _xmlSerializerProvider.GetXmlSerializer<UpdatingModules>();
            // A missing file gives only the always-provided modules rather than an error.
            if (!File.Exists(sourceFile))
                return Enumerable.Empty<ModuleDescription>();

            // A null Modules array from deserialization is replaced by an empty array, so Concat
            // never receives null.
            return serializer.Deserialize(File.ReadAllText(sourceFile)).Modules ?? new ModuleDescription[0];
        }
    }
}
