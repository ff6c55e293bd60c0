/*
 * Defines a serializable exception named for a missing module; the protected constructor lets
 * runtime serialization rebuild it.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModuleNotFoundException : Exception
    {
        public ModuleNotFoundException()
        {
        }

        protected ModuleNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
