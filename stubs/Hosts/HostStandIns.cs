// Stand-ins for the hosts around the update: the scanning engine, its processes, the watchdog and licensing.
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Pelnelix.Interfaces.Licensing;

namespace Enterprise.Common.Scanning
{
	/// <summary>
	/// The engine is in normal mode while the bases that it watches are consistent.
	/// </summary>
	public sealed class BasesWatchingEngineStatusProvider : IEngineStatusProvider
	{
		public BasesWatchingEngineStatusProvider(IBasesStatus basesStatus)
		{
			_basesStatus = basesStatus;
		}

		public bool CheckEngineIsInNormalMode()
		{
			return _basesStatus.AreBasesConsistent();
		}

		private readonly IBasesStatus _basesStatus;
	}
}

namespace Enterprise.Common.Services.ServiceProcessManagement
{
	public sealed class LoggingProcessServiceInstanceController : IProcessServiceInstanceController
	{
		public LoggingProcessServiceInstanceController(string engineName, IComponentLogger logger)
		{
			_engineName = engineName;
			_logger = logger;
		}

		public void Reload(bool waitUntilCompleted)
		{
			_logger.WriteInformation("Reloading engine " + _engineName);
		}

		private readonly string _engineName;
		private readonly IComponentLogger _logger;
	}
}

namespace Enterprise.Common.Services
{
	public sealed class LoggingWatchdogStopper : IStoppable
	{
		public LoggingWatchdogStopper(IComponentLogger logger)
		{
			_logger = logger;
		}

		public void Stop()
		{
			_logger.WriteInformation("Watchdog: the service stops");
		}

		private readonly IComponentLogger _logger;
	}
}

namespace Enterprise.Common.Licensing
{
	/// <summary>
	/// A licence server's stand-in: it always refuses updates, for want of a licence.
	/// </summary>
	public sealed class RefusingLicensingStatusProvider : ILicensingStatusProvider, ILicensingStatusRefresher
	{
		public LicensingStatusInfo GetLicensingStatusInfo()
		{
			return new LicensingStatusInfo(false, InvalidityReason.NoLicense);
		}

		public void RefreshLicensingStatus()
		{
		}
	}

	public sealed class LoggingBasesStatusUpdater : IBasesStatusUpdater
	{
		public LoggingBasesStatusUpdater(IComponentLogger logger)
		{
			_logger = logger;
		}

		public void OnBasesUpdated(BasesConsistencyState state)
		{
			_logger.WriteInformation("Licensing: bases are " + state);
		}

		private readonly IComponentLogger _logger;
	}
}
