/*
 * Tests for the antispam updater events handler, run against a fake compiler and a settable
 * artifacts checker. Whether the compiled output folder still exists shows whether the handler has
 * released it. The tests expect three things. After a bases update, the output is kept until the
 * smoke tests complete. A download that brought no update compiles only when no compiled files are
 * present, and releases the output at once. Only the engine's KasException is wrapped as a
 * compilation failure; any other exception passes through unchanged.
 */
using System;
using System.IO;
using Enterprise.Common.Utilities;
using Enterprise.Configuration.Subsets.Updates;
using Exchange.Scanning.Antispam.Interfaces;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class AntispamEventsTests
	{
		[Fact]
		public void CompiledBasesAreKeptUntilTheSmokeTestsEnd()
		{
			using (var folder = new TestFolder())
			{
				var compiler = new Compiler { OutputFolder = folder["compiled"] };
				var handler = new AntispamUpdaterEventsHandler(new AntispamUpdaterEventsHandlerParameters(folder["bases"], compiler, new ArtifactsChecker()));

				// The test expects the bases folder to be passed to the compiler as its source,
				// and the compiled folder to survive the call.
				handler.HandleBasesUpdated();
				Assert.True(Directory.Exists(folder["compiled"]));
				Assert.Equal(folder["bases"], compiler.Source);

				// Completing the smoke tests is the step that is expected to release the kept
				// compiled output.
				handler.HandleSmokeTestsCompleted(DateTime.UtcNow);
				Assert.False(Directory.Exists(folder["compiled"]));
			}
		}

		[Fact]
		public void DownloadWithoutUpdateCompilesOnlyWithoutCompiledFilesAndReleasesAtOnce()
		{
			using (var folder = new TestFolder())
			{
				var compiler = new Compiler { OutputFolder = folder["compiled"] };
				var checker = new ArtifactsChecker { IsDbFsPresent = true };
				var handler = new AntispamUpdaterEventsHandler(new AntispamUpdaterEventsHandlerParameters(folder["bases"], compiler, checker));

				// With IsDbFsPresent true, compiled artifacts already exist, so no compile call is
				// expected.
				handler.HandleBasesDownloadedButNotUpdated();
				Assert.Equal(0, compiler.Calls);

				checker.IsDbFsPresent = false;
				// With the artifacts gone, one compile is expected, and its output is removed
				// right away rather than kept for smoke tests.
				handler.HandleBasesDownloadedButNotUpdated();
				Assert.Equal(1, compiler.Calls);
				Assert.False(Directory.Exists(folder["compiled"]));
			}
		}

		[Fact]
		public void OnlyTheEngineExceptionIsWrappedAsCompilationFailure()
		{
			var engineError = new KasException("bad bases");
			// The compiler throws before any output is made, so the relative "bases" path and the
			// unset output folder are never touched.
			var handler = new AntispamUpdaterEventsHandler(new AntispamUpdaterEventsHandlerParameters("bases", new Compiler { Failure = engineError }, new ArtifactsChecker()));
			var wrapped = Assert.Throws<AntispamBaseCompilationFailedException>(() => handler.HandleBasesUpdated());
			// The wrapper must carry the very same engine exception instance and the
			// compilation-failed result code.
			Assert.Same(engineError, wrapped.InnerException);
			Assert.Equal(UpdateResultCode.AntispamBaseCompilationFailed, wrapped.ResultCode);

			var otherError = new IOException("disk");
			handler = new AntispamUpdaterEventsHandler(new AntispamUpdaterEventsHandlerParameters("bases", new Compiler { Failure = otherError }, new ArtifactsChecker()));
			// An IOException is expected to escape as the same instance, not wrapped.
			Assert.Same(otherError, Assert.Throws<IOException>(() => handler.HandleBasesUpdated()));
		}

		/// <summary>
		/// The antispam engine's compiler: compiles into a folder, or throws the given failure.
		/// </summary>
		internal sealed class Compiler : IAntispamCompiler
		{
			public Exception Failure { get; set; }
			public string OutputFolder { get; set; }
			public string Source { get; private set; }
			public int Calls { get; private set; }

			/// <summary>
			/// Calls and Source are recorded before the throw, so a failing compile still counts as
			/// a call.
			/// </summary>
			public TemporaryDirectory CompileBases(string source, string destination)
			{
				Calls++;
				Source = source;
				if (Failure != null)
					throw Failure;
				return new TemporaryDirectory(OutputFolder);
			}
		}

		internal sealed class ArtifactsChecker : IAntispamCompilationArtifactsPresenceChecker
		{
			/// <summary>
			/// Defaults to false, which means no compiled files exist and compilation is needed.
			/// </summary>
			public bool IsDbFsPresent { get; set; }
		}
	}
}
