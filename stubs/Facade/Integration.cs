// Stand-in for the maker's framework: update logging, the administration server's event types and the antispam engine's exception.
using System;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Scheduling;

namespace Enterprise.Logging.AdvancedProtection
{
	public interface IUpdateLoggingFacility
	{
		void LogBasesUpdated(DateTime issueDate, LastUpdateState state, TaskStartReason taskStartReason);
	}
}

namespace Enterprise.Solveno.Integration.Interfaces
{
	public sealed class SolvenoEvent
	{
		public SolvenoEvent(string eventType, string description)
		{
			EventType = eventType;
			Description = description;
		}

		public string EventType { get; }

		public string Description { get; }
	}

	public sealed class SolvenoEventSettings
	{
		public SolvenoEventSettings(string eventType)
		{
			EventType = eventType;
		}

		public string EventType { get; }

		public SolvenoEvent ToSolvenoEventWithDescription(string description)
		{
			return new SolvenoEvent(EventType, description);
		}
	}

	public class SolvenoEventSettingsFactoryBase
	{
		public virtual SolvenoEventSettings CreateBasesUpdateErrorEventSettings()
		{
			return new SolvenoEventSettings("BasesUpdateError");
		}
	}

	public interface IProductSpecificSolvenoEventsNotifier<out TFactory> where TFactory : SolvenoEventSettingsFactoryBase
	{
		TFactory SolvenoEventSettingsFactory { get; }

		void NotifyEvent(SolvenoEvent solvenoEvent);
	}
}

namespace Exchange.Scanning.Antispam.Interfaces
{
	[Serializable]
	public class KasException : Exception
	{
		public KasException(string message) : base(message)
		{
		}
	}
}
