// Stand-in for the maker's framework: scanning engine status.
using System;

namespace Enterprise.Common.Scanning
{
	public interface IEngineStatusProvider
	{
		bool CheckEngineIsInNormalMode();
	}

	[Serializable]
	public class BadEngineStatusException : Exception
	{
		public BadEngineStatusException() : base("The scanning engine is not in normal mode")
		{
		}
	}
}
