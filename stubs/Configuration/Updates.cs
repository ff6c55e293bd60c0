// Stand-in for the maker's framework: the update subsets, result codes and update states.
using System;
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Common.Localizing;
using Enterprise.UpdaterFacade.UpdaterServices;

namespace Enterprise.Configuration.Subsets.Updates
{
	/// <summary>
	/// Each code names the operation status it maps to and the resource string that describes it.
	/// </summary>
	public enum UpdateResultCode
	{
		[MapTo(OperationStatus.Success), ResourceName("UpdateResultCode_NoError")]
		NoError,
		[MapTo(OperationStatus.Success), ResourceName("UpdateResultCode_Success")]
		Success,
		[MapTo(OperationStatus.UpToDate), ResourceName("UpdateResultCode_UpToDate")]
		UpToDate,
		[MapTo(OperationStatus.Success), ResourceName("UpdateResultCode_RetranslationSuccessful")]
		RetranslationSuccessful,
		[MapTo(OperationStatus.Success), ResourceName("UpdateResultCode_UpdateKavForLinux")]
		UpdateKavForLinux,
		[MapTo(OperationStatus.Canceled), ResourceName("UpdateResultCode_Canceled")]
		Canceled,
		[MapTo(OperationStatus.Failed), ResourceName("UpdateResultCode_InvalidBases")]
		InvalidBases,
		[MapTo(OperationStatus.Failed), ResourceName("UpdateResultCode_AntispamBaseCompilationFailed")]
		AntispamBaseCompilationFailed,
		[MapTo(OperationStatus.Failed), ResourceName("UpdateResultCode_LightBasesUpdateStoragePermissionProblem")]
		LightBasesUpdateStoragePermissionProblem,
		[MapTo(OperationStatus.Failed), ResourceName("UpdateResultCode_ErrorLicenseLimitReached")]
		ErrorLicenseLimitReached,
		[MapTo(OperationStatus.Failed), ResourceName("UpdateResultCode_ErrorWhenUpdateBasesFailedDueToLicenseRestriction")]
		ErrorWhenUpdateBasesFailedDueToLicenseRestriction,
		[MapTo(OperationStatus.Failed), ResourceName("UpdateResultCode_InternalError")]
		InternalError
	}

	public enum LastUpdateState
	{
		Unknown,
		Successful,
		Failure,
		Aborted,
		LicenseLimitReached
	}

	public interface IUpdateStatus
	{
		bool IsConsistent { get; set; }
		DateTime? IssueDate { get; set; }
		ICollection<string> BlackListFileNames { get; }
		DateTime DateOfLastUpdate { get; set; }
		UpdateResultCode? ResultCode { get; set; }
		string UpdateReport { get; set; }
		LastUpdateState Status { get; set; }
	}

	public static class UpdateStatusExtensions
	{
		/// <summary>
		/// The issue date while the bases are consistent, else null.
		/// </summary>
		public static DateTime? GetIssueDateForUi(this IUpdateStatus updateStatus)
		{
			return updateStatus.IsConsistent ? updateStatus.IssueDate : null;
		}
	}

	public class UpdateStatusSubset : IUpdateStatus
	{
		public bool IsConsistent { get; set; }
		public DateTime? IssueDate { get; set; }
		public List<string> BlackListFileNames { get; } = new List<string>();
		ICollection<string> IUpdateStatus.BlackListFileNames => BlackListFileNames;
		public DateTime DateOfLastUpdate { get; set; }
		public UpdateResultCode? ResultCode { get; set; }
		public string UpdateReport { get; set; }
		public LastUpdateState Status { get; set; }
	}

	public interface IUpdaterTransactionSubset
	{
		bool UpdateTransactionIsInProgress { get; set; }
	}

	public class UpdaterTransactionSubset : IUpdaterTransactionSubset
	{
		public bool UpdateTransactionIsInProgress { get; set; }
	}
}
