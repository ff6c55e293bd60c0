/*
 * Defines an updater exception whose result code is always AntispamBaseCompilationFailed, so
 * callers only supply the message and the causing exception.
 */
using System;
using System.Runtime.Serialization;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks
{
	[Serializable]
	public class AntispamBaseCompilationFailedException : UpdaterException
	{
		public AntispamBaseCompilationFailedException(string message, Exception innerException)
			: base(UpdateResultCode.AntispamBaseCompilationFailed, message, innerException)
		{
			
		}

		/// <summary>
		/// Serialization constructor; it hands all state restoration to the base constructor.
		/// </summary>
		protected AntispamBaseCompilationFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}
	}
}
