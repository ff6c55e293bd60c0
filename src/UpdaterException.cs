/*
 * Base exception for updater tasks that ties each error to an UpdateResultCode; both public
 * constructors pass the code through one validation step before storing it.
 */
using System;
using System.Runtime.Serialization;
using Enterprise.Common;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks
{
	[Serializable]
	public class UpdaterException : Exception
	{
		public UpdaterException(UpdateResultCode resultCode, string message) : base(message)
		{
			SetResultCode(resultCode);
		}

		public UpdaterException(UpdateResultCode resultCode, string message, Exception exception) : base(message, exception)
		{
			SetResultCode(resultCode);
		}

		protected UpdaterException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}

		public UpdateResultCode ResultCode { get; private set; }

		/// <summary>
		/// Checks through Guard that the code is neither NoError nor RetranslationSuccessful before
		/// assigning it, so neither public constructor is meant to build an exception with either
		/// code.
		/// </summary>
		private void SetResultCode(UpdateResultCode resultCode)
		{
			Guard.CheckTrue(resultCode != UpdateResultCode.NoError, "resultCode != UpdateResultCode.NoError");
			Guard.CheckTrue(resultCode != UpdateResultCode.RetranslationSuccessful, "resultCode != UpdateResultCode.RetranslationSuccessful");

			ResultCode = resultCode;
		} 
	}
}
