// Stand-in for the maker's framework: scheduled tasks and their progress.
namespace Enterprise.Scheduling
{
	public enum TaskStartReason
	{
		Manual,
		Scheduled
	}

	public interface ITask
	{
		void Execute(TaskStartReason taskStartReason);
		void TryAbort();
	}
}

namespace Enterprise.Scheduling.Remote
{
	public interface IProgressReporter : Enterprise.Scheduling.ITask
	{
		object ReportProgress();
	}
}

namespace Enterprise.Common.Scheduling
{
	public sealed class ProgressInfo
	{
		public ProgressInfo(int percentsComplete)
		{
			PercentsComplete = percentsComplete;
		}

		public int PercentsComplete { get; }
	}
}
