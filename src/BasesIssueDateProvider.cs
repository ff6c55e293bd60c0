/*
 * Supplies the bases issue date as text for display. The public constructor builds a delegate that
 * reads IssueDate from the current update status. Errors raised while reading are logged and
 * replaced by null. A date that is present is formatted through BasesIssueDateFormatter; a null
 * date yields the localized corrupted-bases-date string instead.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Resources.Strings;

namespace Enterprise.Updater.Tasks
{
	public sealed class BasesIssueDateProvider : IBasesIssueDateProvider
	{
		public BasesIssueDateProvider(
			Func<IUpdateStatus> getUpdateStatus,
			IResourceProvider resourceProvider,
			ISupportInformationLogger logger,
			BasesIssueDateFormatter basesIssueDateFormatter
		) :
			this(
				() => ResilientGetIssueDate(getUpdateStatus.ToNotNullResultGuarded(), logger),
				resourceProvider, 
				basesIssueDateFormatter
			)
		{
		}

		private BasesIssueDateProvider(Func<DateTime?> getIssueDate, IResourceProvider resourceProvider, BasesIssueDateFormatter basesIssueDateFormatter)
		{
			_getIssueDate = getIssueDate;
			_resourceProvider = resourceProvider;
			_basesIssueDateFormatter = basesIssueDateFormatter;
		}

		public string GetFormattedBasesIssueDate()
		{
			var basesIssueDate = _getIssueDate();

			if (basesIssueDate.HasValue)
				return _basesIssueDateFormatter.ToFormattedLocalTimeWithUtcOffset(basesIssueDate.Value);

			return _resourceProvider.GetString_Update_CorruptedBasesDate();
		}

		private static DateTime? ResilientGetIssueDate(Func<IUpdateStatus> getUpdateStatus, ISupportInformationLogger logger)
		{
			return ExceptionHandling.CriticalExceptionSafeHandle(() => getUpdateStatus().IssueDate, 
					exception =>
					{
						// The handler logs the exception and returns null, which the caller turns
						// into the corrupted-date message.
						logger.Log($"error retrieving issue date: {exception}");
						return null;
					});
		}

		private readonly Func<DateTime?> _getIssueDate;
		private readonly IResourceProvider _resourceProvider;
		private readonly BasesIssueDateFormatter _basesIssueDateFormatter;
	}
}
