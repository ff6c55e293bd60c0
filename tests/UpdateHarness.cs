/*
 * Assembles the whole updater over a TestFolder. A folder updater service reads "source" into
 * "bases", a backuper uses "backup" and "corrupted", and a transaction manager's rollback reloads
 * the engine. These are joined with smoke testers and a persisted status updater in a controller,
 * which TransactionalUpdater wraps. Every logger writes to the one StringWriter Log with a
 * category prefix, so tests can match text from any component. Configuration is an XML store under
 * "config", and Dispose deletes the whole folder.
 */
using System;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.IO;
using Enterprise.Common.Licensing;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Scanning;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Threading;
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Resources.Strings;
using Enterprise.Updater.Tasks.UpdaterTransactions;
using Enterprise.UpdaterFacade.UpdaterServices;

namespace Enterprise.Updater.Tasks.Tests
{
	/// <summary>
	/// The library's classes joined as the example joins them, over a product folder with an
	/// update source folder "source" inside it.
	/// </summary>
	internal sealed class UpdateHarness : IDisposable
	{
		/// <summary>
		/// Static so LoggingWrapperTests can build the same messages; strings are read from the
		/// assembly of TransactionalUpdater.
		/// </summary>
		public static readonly IResourceProvider Resources = new ResourceManagerResourceProvider(ResourceStrings.ResourceBaseName, typeof(TransactionalUpdater).Assembly);

		/// <summary>
		/// With antiphishing, the controller is the antispam and antiphishing one: the source folder
		/// is antispam's, "antiphishing_source" antiphishing's, and the engine "antiphishing" reloads for it.
		/// </summary>
		public UpdateHarness(Func<IUpdaterService, IUpdaterEventsHandler> createEventsHandler = null, IProcessServiceInstanceController engine = null, bool withAntiphishing = false)
		{
			// Only "source" and "bases" are created here; the other folders are left to the
			// components that use them.
			Directory.CreateDirectory(Folder["source"]);
			Directory.CreateDirectory(Folder["bases"]);
			var logger = new TextWriterLogger(Log, "updater");
			var pathResolver = new PathResolver(Folder.Root);
			// One guard is shared by the licensing tester's status updater and the controller, so
			// both lock the same bases.
			var basesGuard = new ReadWriteGuard();
			var basesStatus = new IndexFileBasesStatus(Folder["bases"]);
			// One refusing object serves as both status provider and refresher, for the smoke
			// tester and the updater.
			var licensing = new RefusingLicensingStatusProvider();
			Configuration = new XmlConfigurationManager(Folder["config"]);
			UpdaterService = new FolderUpdaterService(Folder["source"], Folder["bases"], logger);
			// By default the engine is a logging controller, whose reloads tests count in Log.
			engine = engine ?? new LoggingProcessServiceInstanceController("scanner", logger);

			var modulesInstaller = new UpdatedModulesInstaller(logger, Folder.Root, Folder["bases"], Folder["modules_backup"],
				new UpdatingModulesProvider(new XmlSerializerProvider(), Folder["bases"]), new FileOperator(pathResolver, logger, ""));
			var backuper = new StorageAwareBasesBackuper(new BasesBackuperArguments(new FileOperator(pathResolver, logger, "bases"), Folder["bases"],
				Folder["backup"], Folder["corrupted"], new LoggingWatchdogStopper(logger), new TextWriterLogger<BasesBackuperEvents>(Log, "backup"), modulesInstaller));
			var transactionManager = new UpdaterTransactionManager<UpdaterTransactionSubset, UpdateStatusSubset>(backuper,
				new AggregatedRollbackActionsPerformer(new IRollbackActionsPerformer[] { new AggregatedProcessReloaderOnRollback(new[] { engine }) }),
				Configuration, new TextWriterLogger<UpdaterTransactionManagerEvents>(Log, "transaction"));
			// Scanner runs before licensing, and the first failure ends the smoke test.
			var smokeTester = new AggregatedBasesSmokeTester(new IBasesSmokeTester[]
				{
					new ScannerBasesSmokeTester(new BasesWatchingEngineStatusProvider(basesStatus)),
					new LicensingSmokeTester(new BasesStatusUpdater<UpdateStatusSubset>(Configuration, logger, basesStatus, basesGuard, new XmlObjectCreator()), licensing, licensing)
				}, new TextWriterLogger<AggregatedBasesSmokeTesterEvents>(Log, "smoke test"));
			PersistedStatus = new PersistedBasesStatusUpdater<UpdateStatusSubset>(logger, new CurrentTimeProvider(TimeZoneInfo.Utc), Configuration);

			var reloadLogger = new TextWriterLogger<UpdaterOutprocControllersReloadManagerEvents>(Log, "reload");
			// The default handler is the antivirus one; a test can pass a factory, which receives
			// the updater service.
			var eventsHandler = (createEventsHandler ?? (service => new TransactionalAntivirusUpdaterEventsHandler(service)))(UpdaterService);
			// The antiphishing variant adds its own source folder and an "antiphishing" engine for
			// that source.
			Controller = withAntiphishing
				? new TransactionalAntispamAndAntiphishingDownloadUpdateController(new TransactionalAntispamAndAntiphishingUpdateControllerParameters(PersistedStatus,
					Resources, transactionManager, smokeTester, UpdaterService, new FolderUpdaterService(Folder["antiphishing_source"], Folder["bases"], logger),
					logger, reloadLogger, basesGuard, new LoggingBasesStatusUpdater(logger), basesStatus, eventsHandler, new UpdatedModulesApplier(modulesInstaller),
					new[] { engine }, new IProcessServiceInstanceController[] { new LoggingProcessServiceInstanceController("antiphishing", logger) }, new IProcessServiceInstanceController[0]))
				: new TransactionalUpdateController(new TransactionalUpdateControllerParameters(PersistedStatus, Resources, transactionManager,
					smokeTester, UpdaterService, logger, reloadLogger, basesGuard, new LoggingBasesStatusUpdater(logger), basesStatus, eventsHandler,
					new UpdatedModulesApplier(modulesInstaller), new[] { engine }, new IProcessServiceInstanceController[0]));
			Updater = new TransactionalUpdater(new TransactionalUpdaterParameters("Bases update", Configuration, licensing, PersistedStatus, licensing,
				Resources, logger, Controller));
		}

		/// <summary>
		/// Property initializers run before the constructor body, so Folder and Log already exist
		/// when the constructor uses them.
		/// </summary>
		public TestFolder Folder { get; } = new TestFolder();
		public StringWriter Log { get; } = new StringWriter();
		public XmlConfigurationManager Configuration { get; }
		public FolderUpdaterService UpdaterService { get; }
		public PersistedBasesStatusUpdater<UpdateStatusSubset> PersistedStatus { get; }
		public TransactionalUpdateController Controller { get; }
		public TransactionalUpdater Updater { get; }
		/// <summary>
		/// Loads afresh on each access, so reads after a run see the latest stored status.
		/// </summary>
		public IUpdateStatus Status => Configuration.Load<IUpdateStatus>();

		/// <summary>
		/// Writes a set of consistent bases with the given issue day of December 2026 into the source folder.
		/// </summary>
		public void WriteSource(int issueDay, string basesContent, params string[] missingFiles)
		{
			// The format pads the day to two digits, so 5 becomes "05".
			var index = $"issued: 2026-12-{issueDay:00}T08:00:00Z\nfile: av.dat\nblacklist: black.lst\n";
			foreach (var missingFile in missingFiles)
				index += "file: " + missingFile + "\n";
			Folder.Write("source/index.txt", index);
			Folder.Write("source/av.dat", basesContent);
			Folder.Write("source/black.lst", "black");
		}

		public void Dispose()
		{
			Folder.Dispose();
		}
	}
}
