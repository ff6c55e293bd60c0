/*
 * Runs two groups of tests over real temporary folders. The first installs updated modules from a
 * bases folder into a product folder, then restores them from a backup. The second runs bases
 * smoke testers (scanner, antiphishing scanner and licensing) over an index-file bases status
 * written by WriteBases. It checks which tester results are logged and how the first failure
 * becomes a result code. Objects are built directly, and loggers write either to a StringWriter or
 * to TextWriter.Null.
 */
using System;
using System.IO;
using Enterprise.Common.IO;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Scanning;
using Enterprise.Common.Threading;
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Pelnelix.Interfaces.Licensing;
using Enterprise.Updater.Tasks.UpdaterTransactions;
using Enterprise.UpdaterFacade.UpdaterServices;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class ModulesAndSmokeTests
	{
		[Fact]
		public void RequestedRestartInstallsListedAndAlwaysProvidedModulesAndRestoreBringsBackTheOldOnes()
		{
			using (var folder = new TestFolder())
			{
				// The product folder holds the old copies and the bases folder the new ones.
				// UpdatingModules.xml lists only mod.dll. The crypto module is still installed
				// because the provider comes from CreateProviderWithCryptoSsl64Module.
				folder.Write("product/mod.dll", "old mod");
				folder.Write("product/x64/crypto_ssl_1_1.dll", "old crypto");
				folder.Write("product/bases/mod.dll", "new mod");
				folder.Write("product/bases/crypto_ssl_1_1.dll", "new crypto");
				folder.Write("product/bases/UpdatingModules.xml", "<UpdatingModules><Modules><ModuleDescription><Name>mod.dll</Name></ModuleDescription></Modules></UpdatingModules>");
				var logger = new TextWriterLogger(TextWriter.Null, "modules");
				var installer = new UpdatedModulesInstaller(logger, folder["product"], folder["product/bases"], folder["product/modules_backup"],
					UpdatingModulesProvider.CreateProviderWithCryptoSsl64Module(new XmlSerializerProvider(), folder["product/bases"]),
					new FileOperator(new PathResolver(folder["product"]), logger, ""));
				var applier = new UpdatedModulesApplier(new UpdatedModulesInstallerAggregator(installer));
				// The "restart_service" entry is what requests installation. With a plain success
				// result, on the next line, the applier installs nothing and returns false.
				var restartRequested = new UpdateResult(UpdateResultCode.Success, new[] { "restart_service" }, "");

				Assert.False(applier.ApplyUpdatedModulesIfNeed(UpdateResult.Create(UpdateResultCode.Success)));
				Assert.Equal("old mod", folder.Read("product/mod.dll"));

				// An enabler file beside the test assembly blocks installation even when a restart
				// is requested. It is deleted in finally so the later steps are not blocked.
				var enabler = Path.Combine(AppContext.BaseDirectory, "disable_modules_autoupdate.enabler");
				File.WriteAllText(enabler, "");
				try
				{
					Assert.False(applier.ApplyUpdatedModulesIfNeed(restartRequested));
				}
				finally
				{
					File.Delete(enabler);
				}
				Assert.Equal("old mod", folder.Read("product/mod.dll"));

				Assert.True(applier.ApplyUpdatedModulesIfNeed(restartRequested));
				Assert.Equal("new mod", folder.Read("product/mod.dll"));
				Assert.Equal("new crypto", folder.Read("product/x64/crypto_ssl_1_1.dll"));

				// Restore reads from modules_backup, so the installing call above must have backed
				// up the old files there first.
				installer.RestoreModulesToProductFolderFromBackup();
				Assert.Equal("old mod", folder.Read("product/mod.dll"));
				Assert.Equal("old crypto", folder.Read("product/x64/crypto_ssl_1_1.dll"));

				// A module listed in the XML but absent from the bases folder raises
				// ModuleNotFoundException.
				File.Delete(folder["product/bases/mod.dll"]);
				Assert.Throws<ModuleNotFoundException>(() => applier.ApplyUpdatedModulesIfNeed(restartRequested));

				// With an empty list, only the crypto module is left to install, and the call
				// still returns true.
				folder.Write("product/bases/UpdatingModules.xml", "<UpdatingModules />");
				Assert.True(applier.ApplyUpdatedModulesIfNeed(restartRequested));
				Assert.Equal("new crypto", folder.Read("product/x64/crypto_ssl_1_1.dll"));
			}
		}

		[Fact]
		public void AggregatedSmokeTestLogsEachTesterAndTurnsTheFirstFailureIntoInvalidBases()
		{
			using (var folder = new TestFolder())
			{
				var log = new StringWriter();
				var basesStatus = WriteBases(folder);
				var engine = new BasesWatchingEngineStatusProvider(basesStatus);
				var licensing = new RefusingLicensingStatusProvider();
				var configuration = new XmlConfigurationManager(folder["config"]);
				// The testers run in list order, with licensing third.
				var tester = new AggregatedBasesSmokeTester(new IBasesSmokeTester[]
					{
						new ScannerBasesSmokeTester(engine),
						new AntiphishingScannerBasesSmokeTester(engine),
						new LicensingSmokeTester(new BasesStatusUpdater<UpdateStatusSubset>(configuration, new TextWriterLogger(log, "status"), basesStatus, new ReadWriteGuard(), new XmlObjectCreator()), licensing, licensing)
					}, new TextWriterLogger<AggregatedBasesSmokeTesterEvents>(log, "smoke test"));

				// When every tester passes, each success is logged and the licensing tester stores
				// a consistent status.
				tester.PerformBasesSmokeTest();
				Assert.Contains("Information [smoke test] BasesSmokeTestSucceeded: LicensingSmokeTester", log.ToString());
				Assert.True(configuration.Load<IUpdateStatus>().IsConsistent);

				// av.dat is listed in the index, so deleting it makes the engine status bad. The
				// first tester fails, and its BadEngineStatusException is wrapped in an
				// UpdaterException with InvalidBases. The antiphishing tester after it logs no
				// failure.
				File.Delete(folder["bases/av.dat"]);
				var failure = Assert.Throws<UpdaterException>(() => tester.PerformBasesSmokeTest());
				Assert.Equal(UpdateResultCode.InvalidBases, failure.ResultCode);
				Assert.IsType<BadEngineStatusException>(failure.InnerException);
				Assert.Contains("Error [smoke test] BasesSmokeTestFailed: ScannerBasesSmokeTester", log.ToString());
				Assert.DoesNotContain("BasesSmokeTestFailed: AntiphishingScannerBasesSmokeTester", log.ToString());
			}
		}

		[Fact]
		public void EngineOutOfNormalModeOrInvalidBlackListSignatureFailsUnlessTheTesterIsDisabled()
		{
			using (var folder = new TestFolder())
			{
				var basesStatus = WriteBases(folder);
				File.Delete(folder["bases/av.dat"]);
				var engine = new BasesWatchingEngineStatusProvider(basesStatus);
				// The disabler wrapper passes the inner tester's failure through until
				// DisableSmokeTester(true) is called.
				var scanner = new BasesSmokeTesterDisablerWrapper(new ScannerBasesSmokeTester(engine));

				Assert.Throws<BadEngineStatusException>(() => scanner.PerformBasesSmokeTest());
				Assert.Throws<BadEngineStatusException>(() => new AntiphishingScannerBasesSmokeTester(engine).PerformBasesSmokeTest());
				var licensing = new InvalidSignatureLicensing();
				var licensingTester = new LicensingSmokeTester(new BasesStatusUpdater<UpdateStatusSubset>(new XmlConfigurationManager(folder["config"]),
					new TextWriterLogger(TextWriter.Null, "status"), basesStatus, new ReadWriteGuard(), new XmlObjectCreator()), licensing, licensing);
				// The licensing tester turns a licensing status with an invalid signature into
				// InvalidBases.
				Assert.Equal(UpdateResultCode.InvalidBases, Assert.Throws<UpdaterException>(() => licensingTester.PerformBasesSmokeTest()).ResultCode);

				scanner.DisableSmokeTester(true);
				// Once disabled, the wrapper no longer throws even though av.dat is still missing,
				// and the stub never throws.
				scanner.PerformBasesSmokeTest();
				new BasesSmokeTesterStub().PerformBasesSmokeTest();
			}
		}

		private static IndexFileBasesStatus WriteBases(TestFolder folder)
		{
			// The index lists the issue time, the bases files and the black list. Deleting a
			// listed file makes the set inconsistent.
			folder.Write("bases/index.txt", "issued: 2026-12-10T08:00:00Z\nfile: av.dat\nblacklist: black.lst\n");
			folder.Write("bases/av.dat", "av");
			folder.Write("bases/black.lst", "black");
			return new IndexFileBasesStatus(folder["bases"]);
		}

		/// <summary>
		/// Licensing that finds the black lists' signature invalid; it allows no update.
		/// </summary>
		private sealed class InvalidSignatureLicensing : ILicensingStatusProvider, ILicensingStatusRefresher
		{
			/// <summary>
			/// Returns the same invalid status on every call.
			/// </summary>
			public LicensingStatusInfo GetLicensingStatusInfo()
			{
				return new LicensingStatusInfo(false, InvalidityReason.InvalidSignature);
			}

			/// <summary>
			/// Refreshing does nothing, so the next GetLicensingStatusInfo gives the same answer.
			/// </summary>
			public void RefreshLicensingStatus()
			{
			}
		}
	}
}
