/*
 * Compiles antispam bases in response to updater events and keeps the compiled result alive
 * between the update and the end of the smoke tests. After bases are downloaded but not applied,
 * it compiles them only when no DbFs artifacts exist yet, and disposes the result at once. After
 * an update, the new compilation result is stored in the one field, where it stays until the smoke
 * tests complete or the handler is disposed. Each path that ends that hold goes through
 * RemoveOldBases.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Utilities;
using Exchange.Scanning.Antispam.Interfaces;

namespace Enterprise.Updater.Tasks
{
	public sealed class AntispamUpdaterEventsHandler : UpdaterTransactions.IUpdaterEventsHandler, IDisposable
	{
		public AntispamUpdaterEventsHandler(AntispamUpdaterEventsHandlerParameters parameters)
		{
			_parameters = parameters;
		}

		public void HandleBasesUpdateStarted()
		{
		}

		public void HandleBasesDownloadedButNotUpdated()
		{
			// Compilation here is skipped when the presence checker reports the DbFs artifacts;
			// otherwise the temporary compilation output is not kept.
			if (_parameters.AntispamCompilationArtifactsPresenceChecker.IsDbFsPresent)
				return;

			var compilationResults = CompileBases();

			compilationResults.Dispose();
		}

		public void HandleBasesUpdated()
		{
			// Any directory still held from an earlier update is released before the new
			// compilation result takes its place.
			RemoveOldBases();
			_oldAntispamBasesDirectory = CompileBases();
		}

		public void HandleSmokeTestsCompleted(DateTime basesIssueDate)
		{
			RemoveOldBases();
		}

		public void Dispose()
		{
			RemoveOldBases();
		}

		private bool IsKasEngineException(Exception exception)
		{
			return exception is KasException;
		}

		private TemporaryDirectory CompileBases()
		{
			try
			{
				// The working path is passed as both compiler arguments. Only KasException is
				// wrapped below; any other exception passes through unchanged.
				return _parameters.Compiler.CompileBases(_parameters.BasesWorkingPath, _parameters.BasesWorkingPath);
			}
			catch (Exception exception) when (IsKasEngineException(exception))
			{
				throw new AntispamBaseCompilationFailedException("Antispam bases compilation failed.", exception);
			}
		}

		private void RemoveOldBases()
		{
			_oldAntispamBasesDirectory.DisposeIfDisposable();
			// Clearing the field means that later calls no longer refer to a directory that has
			// already been disposed.
			_oldAntispamBasesDirectory = null;
		}

		private readonly AntispamUpdaterEventsHandlerParameters _parameters;
		private TemporaryDirectory _oldAntispamBasesDirectory;
	}
}
