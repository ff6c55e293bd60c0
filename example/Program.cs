/*
 * Parses two folder arguments, creates the product folder layout and builds the updater's object
 * graph, then runs the bases update twice: first through the updater task, then directly through
 * the controller. After each run it prints the update status stored in the config folder. At the
 * end it prints the formatted bases issue date. Several objects are shared across the graph and
 * must stay single instances: the configuration manager, the bases guard, the bases status, the
 * licensing object, the modules installer, the scanner controller and the persisted status
 * updater.
 */
using System;
using System.Globalization;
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
using Enterprise.Scheduling;
using Enterprise.Updater.Tasks;
using Enterprise.Updater.Tasks.UpdaterTransactions;
using Enterprise.UpdaterFacade.UpdaterServices;

// Does the service's part for the transactional bases update: lays out a product folder, joins
// the library's classes with the hosts' stand-ins, and runs an update from a source folder.
if (args.Length != 2)
{
	// A wrong argument count ends the program with exit code 2 before any folder is created.
	Console.Error.WriteLine("usage: dotnet run --project example -- <update source folder> <product folder>");
	return 2;
}

// Full paths keep every derived folder absolute, whatever the working directory is.
var sourceFolder = Path.GetFullPath(args[0]);
var productFolder = Path.GetFullPath(args[1]);
var basesFolder = Path.Combine(productFolder, "bases");
// These folders must exist before the components below receive their paths; CreateDirectory leaves
// an existing folder as it is, so a rerun over the same product folder works.
foreach (var folder in new[] { "bases", "backup", "corrupted", "modules_backup", "config" })
	Directory.CreateDirectory(Path.Combine(productFolder, folder));

// All logging goes to standard error, so standard output carries only the status lines, the result
// code and the issue date.
var log = Console.Error;
var logger = new TextWriterLogger(log, "updater");
var configuration = new XmlConfigurationManager(Path.Combine(productFolder, "config"));
var resources = new ResourceManagerResourceProvider(ResourceStrings.ResourceBaseName, typeof(TransactionalUpdater).Assembly);
var pathResolver = new PathResolver(productFolder);
// The same guard goes to the bases status updater inside the smoke tester and to the controller,
// so both lock on one object.
var basesGuard = new ReadWriteGuard();
// This single bases status feeds the scanner smoke tester, the licensing smoke tester's status
// updater and the controller.
var basesStatus = new IndexFileBasesStatus(basesFolder);
// One object fills both licensing parameters of the smoke tester and of the updater.
var licensing = new RefusingLicensingStatusProvider();
var updaterService = new FolderUpdaterService(sourceFolder, basesFolder, logger);
// The scanner is passed both to the rollback reloader and to the controller, so a rollback and an
// update reload the same controller.
var scanner = new LoggingProcessServiceInstanceController("scanner", logger);
var serviceHost = new LoggingProcessServiceInstanceController("service host", logger);

// The installer is shared by the backuper's arguments and the modules applier given to the
// controller.
var modulesInstaller = new UpdatedModulesInstaller(logger, productFolder, basesFolder, Path.Combine(productFolder, "modules_backup"),
	new UpdatingModulesProvider(new XmlSerializerProvider(), basesFolder), new FileOperator(pathResolver, logger, ""));
var backuper = new StorageAwareBasesBackuper(new BasesBackuperArguments(new FileOperator(pathResolver, logger, "bases"), basesFolder,
	Path.Combine(productFolder, "backup"), Path.Combine(productFolder, "corrupted"), new LoggingWatchdogStopper(logger),
	new TextWriterLogger<BasesBackuperEvents>(log, "backup"), modulesInstaller));
var transactionManager = new UpdaterTransactionManager<UpdaterTransactionSubset, UpdateStatusSubset>(backuper,
	new AggregatedRollbackActionsPerformer(new IRollbackActionsPerformer[] { new AggregatedProcessReloaderOnRollback(new IProcessServiceInstanceController[] { scanner }) }),
	configuration, new TextWriterLogger<UpdaterTransactionManagerEvents>(log, "transaction"));
var smokeTester = new AggregatedBasesSmokeTester(new IBasesSmokeTester[]
	{
		new ScannerBasesSmokeTester(new BasesWatchingEngineStatusProvider(basesStatus)),
		new LicensingSmokeTester(new BasesStatusUpdater<UpdateStatusSubset>(configuration, logger, basesStatus, basesGuard, new XmlObjectCreator()), licensing, licensing)
	}, new TextWriterLogger<AggregatedBasesSmokeTesterEvents>(log, "smoke test"));
// It writes through the same configuration manager that PrintStatus and the issue date provider
// read.
var persistedStatus = new PersistedBasesStatusUpdater<UpdateStatusSubset>(logger, new CurrentTimeProvider(TimeZoneInfo.Local), configuration);

var controller = new TransactionalUpdateController(new TransactionalUpdateControllerParameters(persistedStatus, resources, transactionManager,
	smokeTester, updaterService, logger, new TextWriterLogger<UpdaterOutprocControllersReloadManagerEvents>(log, "reload"), basesGuard,
	new LoggingBasesStatusUpdater(logger), basesStatus, new TransactionalAntivirusUpdaterEventsHandler(updaterService),
	new UpdatedModulesApplier(modulesInstaller), new IProcessServiceInstanceController[] { scanner }, new IProcessServiceInstanceController[] { serviceHost }));
var updater = new TransactionalUpdater(new TransactionalUpdaterParameters("Bases update", configuration, licensing, persistedStatus, licensing,
	resources, logger, controller));

updater.Execute(TaskStartReason.Manual);
PrintStatus("after TransactionalUpdater.Execute");

// The licence stand-in always refuses, so the update itself starts behind the licence check,
// where TransactionalUpdater would have started it.
var resultCode = controller.Update();
Console.WriteLine("Update result: " + resultCode);
PrintStatus("after the update");

// Passing Load as a method group makes the provider load the stored status each time it asks, not
// once here.
var issueDateProvider = new BasesIssueDateProvider(configuration.Load<IUpdateStatus>, resources, logger,
	new BasesIssueDateFormatter(new CurrentTimeProvider(TimeZoneInfo.Local), CultureInfo.InvariantCulture));
Console.WriteLine("Bases issue date: " + issueDateProvider.GetFormattedBasesIssueDate());
// The exit code is 0 even when the update result is a failure.
return 0;

void PrintStatus(string when)
{
	// Loading again on each call shows what is stored at that moment; an empty black list prints
	// as [].
	var status = configuration.Load<IUpdateStatus>();
	Console.WriteLine($"Stored status {when}: {status.Status}, result {status.ResultCode}, consistent {status.IsConsistent}, " +
		$"black lists [{string.Join(", ", status.BlackListFileNames)}], report '{status.UpdateReport}'");
}
