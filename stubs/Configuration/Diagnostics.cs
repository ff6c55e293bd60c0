// Stand-in for the maker's framework: the process crash subset.
namespace Enterprise.Configuration.Subsets.Diagnostics
{
	public interface IProcessCrashSubset
	{
		bool IsProcessCrashed { get; set; }
	}

	public class ProcessCrashSubset : IProcessCrashSubset
	{
		public bool IsProcessCrashed { get; set; }
	}
}
