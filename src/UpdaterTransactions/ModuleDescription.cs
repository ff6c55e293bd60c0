/*
 * Names a module file and an optional subfolder. The two shared instances have the same file name;
 * one is in the x64 subfolder.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public class ModuleDescription
    {
        public static readonly ModuleDescription CryptoSllModule = new ModuleDescription { Name = "crypto_ssl_1_1.dll" };
        public static readonly ModuleDescription CryptoSll64Module = new ModuleDescription { Name = "crypto_ssl_1_1.dll", Subfolder = "x64" };

        public ModuleDescription()
        {
            // Subfolder starts as an empty string rather than null, so instances without a
            // subfolder still hold a string.
            Subfolder = string.Empty;
        }

        public string Name { get; set; }
        public string Subfolder { get; set; }
    }
}
