// Stand-in for the maker's framework: service and process control.
namespace Enterprise.Common.Services
{
	public interface IStoppable
	{
		void Stop();
	}
}

namespace Enterprise.Common.Services.ServiceProcessManagement
{
	public interface IProcessServiceInstanceController
	{
		void Reload(bool waitUntilCompleted);
	}
}
