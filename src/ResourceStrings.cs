using System.Globalization;
using Enterprise.Common.Localizing;

namespace Enterprise.Resources.Strings
{
	/// <summary>
	/// Typed accessors of the texts in Strings.resx; each fills in its arguments.
	/// </summary>
	public static class ResourceStrings
	{
		/// <summary>
		/// The name under which Strings.resx is compiled into this assembly.
		/// </summary>
		public const string ResourceBaseName = "Enterprise.Updater.Tasks.Strings";

		public static string GetString_Update_CorruptedBasesDate(this IResourceProvider resourceProvider)
		{
			return resourceProvider.GetString("Update_CorruptedBasesDate");
		}

		public static string GetString_Updater_TaskAborted(this IResourceProvider resourceProvider, string basesIssueDate, string componentName)
		{
			return Format(resourceProvider, "Updater_TaskAborted", basesIssueDate, componentName);
		}

		public static string GetString_Updater_TaskFailed(this IResourceProvider resourceProvider, string basesIssueDate, string componentName, string reason)
		{
			return Format(resourceProvider, "Updater_TaskFailed", basesIssueDate, componentName, reason);
		}

		public static string GetString_Updater_TaskFinished(this IResourceProvider resourceProvider, string basesIssueDate, string componentName)
		{
			return Format(resourceProvider, "Updater_TaskFinished", basesIssueDate, componentName);
		}

		internal static string Format(IResourceProvider resourceProvider, string name, params object[] arguments)
		{
			return string.Format(CultureInfo.CurrentCulture, resourceProvider.GetString(name), arguments);
		}
	}
}

namespace Enterprise.Updater.Tasks
{
	/// <summary>
	/// Lies in the library's own namespace, where TransactionalUpdater finds it without importing
	/// Enterprise.Resources.Strings.
	/// </summary>
	public static class UpdaterResourceStrings
	{
		public static string GetString_Updater_UpdateFailed(this IResourceProvider resourceProvider, string error, string updaterName)
		{
			return Resources.Strings.ResourceStrings.Format(resourceProvider, "Updater_UpdateFailed", error, updaterName);
		}
	}
}
