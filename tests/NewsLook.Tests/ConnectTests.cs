/*
 * Checks what NewsLook does when Host starts it: the bar and its controls on a normal profile, and
 * no bar at all when the profile is listed as disabled.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using evveno.NewsLook.Worker;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Xunit;

namespace NewsLook.Tests
{
	public class ConnectTests
	{
		[Fact]
		public void StartMakesTheNewsLookBarWhoseButtonsRunTheirHandlers()
		{
			// With the form marked not installed and no licence, startup installs the form and
			// shows the trial message, which Host's watcher records.
			Bootstrap.NewsLookSystem().FormIsInstalled = false;
			Bootstrap.NewsLookSystem().LicenceRef = 0;
			using (Host host = Host.Start("Main"))
			{
				Assert.Equal(new[] { "Options", "Collect", "Set", "New Post", "Reply" }, host.Bar.Controls.Cast<Office.CommandBarControl>().Select(c => c.Caption));
				Assert.Contains("This is a trial version of NewsLook", host.Messages);
				Assert.True(Bootstrap.NewsLookSystem().FormIsInstalled);
				Office.CommandBarComboBox sets = host.Control<Office.CommandBarComboBox>("Set");
				// The Set combo lists Select and All, then each collection set group name.
				Assert.Equal(new[] { "Select", "All" }.Concat(Bootstrap.NewsLookSystem().CollectionSets.Groups().Keys.Cast<string>()), Enumerable.Range(1, sets.ListCount).Select(i => sets.get_List(i)));

				// New Post is enabled only once the current folder is a subscribed group's folder.
				Assert.False(host.Control<Office.CommandBarButton>("New Post").Enabled);
				NNTPServer server = host.Server("barserver", News.Port, "test.alpha");
				host.Explorer.CurrentFolder = host.Folder(server.FolderName + "\\test.alpha");
				Assert.True(host.Control<Office.CommandBarButton>("New Post").Enabled);

				host.Click("Options");
				Assert.NotNull(host.OpenForm<Configuration>());
			}
			// Host.Dispose disposes every open form, so the Configuration window is gone.
			Assert.Null(Application.OpenForms.OfType<Configuration>().FirstOrDefault());
		}

		[Fact]
		public void ADisabledProfileGetsNoBar()
		{
			DisabledProfile off = new DisabledProfile("Off", DateTime.Now);
			Bootstrap.NewsLookSystem().DisabledProfiles.Add(off);
			try
			{
				using (Host host = Host.Start("Off"))
				{
					Assert.True(Bootstrap.ProfileIsDisabled);
					Assert.Equal(0, host.Explorer.CommandBars.Count);
				}
			}
			finally
			{
				// Restores the profile list and the current profile so later Hosts start with a
				// bar.
				Bootstrap.NewsLookSystem().DisabledProfiles.Remove(off);
				Bootstrap.CurrentProfile = "Main";
			}
		}
	}
}
