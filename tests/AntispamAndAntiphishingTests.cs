using System.Collections.Generic;
using System.Text.RegularExpressions;
using Enterprise.Configuration.Subsets.Updates;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class AntispamAndAntiphishingTests
	{
		[Fact]
		public void ProgressHalvesMergedResultsAndReloadsFollowWhatEachPartBrought()
		{
			using (var harness = new UpdateHarness(withAntiphishing: true))
			{
				harness.WriteSource(10, "v1");
				harness.Folder.Write("antiphishing_source/ap.dat", "phishing v1");
				var progress = new List<int>();
				harness.Controller.UpdateProgressReported += progress.Add;

				// Both parts bring bases: both engines reload.
				Assert.Equal(UpdateResultCode.Success, harness.Controller.Update());
				Assert.Equal(new[] { 16, 33, 50, 100 }, progress);
				Assert.Equal("phishing v1", harness.Folder.Read("bases/ap.dat"));
				Assert.Equal((1, 1), Reloads(harness));

				// Antispam is up to date and antiphishing brings bases: only antiphishing reloads.
				harness.Folder.Write("antiphishing_source/ap.dat", "phishing v2");
				Assert.Equal(UpdateResultCode.Success, harness.Controller.Update());
				Assert.Equal((1, 2), Reloads(harness));
				Assert.Equal(LastUpdateState.Successful, harness.Status.Status);

				// Both up to date: the merged result is UpToDate and nothing reloads.
				Assert.Equal(UpdateResultCode.UpToDate, harness.Controller.Update());
				Assert.Equal((1, 2), Reloads(harness));
			}
		}

		private static (int Antispam, int Antiphishing) Reloads(UpdateHarness harness)
		{
			var log = harness.Log.ToString();
			return (Regex.Matches(log, "Reloading engine scanner").Count, Regex.Matches(log, "Reloading engine antiphishing").Count);
		}
	}
}
