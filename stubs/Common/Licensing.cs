// Stand-in for the maker's framework: licensing status and bases status.
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common.Logging;
using Enterprise.Pelnelix.Interfaces.Licensing;

namespace Enterprise.Common.Licensing
{
	public sealed class LicensingStatusInfo
	{
		public LicensingStatusInfo(bool isUpdateAllowed, InvalidityReason invalidityReason)
		{
			IsUpdateAllowed = isUpdateAllowed;
			InvalidityReason = invalidityReason;
		}

		public bool IsUpdateAllowed { get; }

		public InvalidityReason InvalidityReason { get; }
	}

	public interface ILicensingStatusProvider
	{
		LicensingStatusInfo GetLicensingStatusInfo();
	}

	public interface ILicensingStatusRefresher
	{
		void RefreshLicensingStatus();
	}

	public enum BasesConsistencyState
	{
		Consistent,
		Corrupted
	}

	public interface IBasesStatusUpdater
	{
		void OnBasesUpdated(BasesConsistencyState state);
	}

	public interface IBasesStatus
	{
		bool AreBasesConsistent();
		DateTime GetIssueDate();
		IEnumerable<string> GetBlackListFileNames();
	}

	/// <summary>
	/// When the bases can't be read, the exception is logged and the value is null or empty.
	/// </summary>
	public static class BasesStatusExtensions
	{
		public static DateTime? GetIssueDateOrNull(this IBasesStatus basesStatus, IComponentLogger logger)
		{
			return ExceptionHandling.CriticalExceptionSafeHandle<DateTime?>(() => basesStatus.GetIssueDate(), exception =>
			{
				logger.WriteException(exception);
				return null;
			});
		}

		public static IEnumerable<string> GetBlackListFileNamesOrEmpty(this IBasesStatus basesStatus, IComponentLogger logger)
		{
			return ExceptionHandling.CriticalExceptionSafeHandle(() => basesStatus.GetBlackListFileNames().ToArray(), exception =>
			{
				logger.WriteException(exception);
				return new string[0];
			});
		}
	}
}

namespace Enterprise.Pelnelix.Interfaces.Licensing
{
	public enum InvalidityReason
	{
		InvalidSignature,
		NoLicense
	}
}
