/*
 * Bundles the working path, the compiler and the artifact checker that
 * AntispamUpdaterEventsHandler reads. Each value is set once in the constructor and exposed
 * read-only.
 */
namespace Enterprise.Updater.Tasks
{
	public class AntispamUpdaterEventsHandlerParameters
	{
		public AntispamUpdaterEventsHandlerParameters(string basesWorkingPath, IAntispamCompiler compiler, IAntispamCompilationArtifactsPresenceChecker antispamCompilationArtifactsPresenceChecker) //NOSONAR parameter object
		{
			BasesWorkingPath = basesWorkingPath;
			Compiler = compiler;
			AntispamCompilationArtifactsPresenceChecker = antispamCompilationArtifactsPresenceChecker;
		}

		public string BasesWorkingPath { get; }

		public IAntispamCompiler Compiler { get; }

		public IAntispamCompilationArtifactsPresenceChecker AntispamCompilationArtifactsPresenceChecker { get; }
	}
}
