/*
 * Reacts to a finished antivirus bases update by asking the updater service to unpack it; the
 * other updater events need no action here and are left empty.
 */
using System;
using Enterprise.UpdaterFacade.UpdaterServices;

namespace Enterprise.Updater.Tasks
{
	public sealed class TransactionalAntivirusUpdaterEventsHandler : UpdaterTransactions.IUpdaterEventsHandler
	{
		public TransactionalAntivirusUpdaterEventsHandler(IUpdaterService updaterService)
		{
			_updaterService = updaterService;
		}

		public void HandleBasesUpdateStarted()
		{
		}

		public void HandleBasesDownloadedButNotUpdated()
		{
		}

		public void HandleBasesUpdated()
		{
			_updaterService.UnpackUpdate();
		}

		public void HandleSmokeTestsCompleted(DateTime basesIssueDate)
		{
		}

		private readonly IUpdaterService _updaterService;
	}
}
