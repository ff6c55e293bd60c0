/*
 * Reports a failed rollback that can carry two causes: the usual inner exception and a secondary
 * exception, which shows up only in the ToString output.
 */
using System;
using System.Runtime.Serialization;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks
{
	[Serializable]
	public class RollbackFailedException : UpdaterException
	{
		public RollbackFailedException(string message, Exception innerException, Exception secondaryInnerException) 
			: base(UpdateResultCode.AntispamBaseCompilationFailed, message, innerException)
		{
			SecondaryInnerException = secondaryInnerException;
		}

		protected RollbackFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}

		private Exception SecondaryInnerException { get; set; }

		public override string ToString()
		{
			// With no secondary cause the text matches the base formatting exactly; otherwise the
			// secondary exception's own text is appended after a newline and a label.
			if (SecondaryInnerException == null)
			{
				return base.ToString();
			}
			return string.Format("{0}, \nSecondary inner exception:{1}", base.ToString(), SecondaryInnerException);
		}
	}
}
