/*
 * Tests two MainWindowViewModel commands without a window. For the identity dialog, ShowDialog is
 * replaced by a delegate that plays the user. For the connection import, the test writes the two
 * config files the import reads and deletes them afterwards.
 */
namespace Planbilanz.Tests
{
	using System;
	using System.IO;
	using Eco.BusinessObjects.Business.Kostenart;
	using Xunit;

	public class MainWindowViewModelTests
	{
		[Fact]
		public void TakesTheIdentityChosenInTheDialog()
		{
			var viewModel = new MainWindowViewModel { SpnIdentity = "HTTP/eco", UpnIdentity = null };
			IdentitySettings dialog = null;
			bool? closedWith = null;
			// The delegate gets the IdentitySettings data context, which opened with SPN set. It
			// switches to UPN and presses OK, then returns the result that DefaultCommand passed
			// to CloseDialog.
			viewModel.ShowDialog = dataContext =>
			{
				dialog = (IdentitySettings)dataContext;
				dialog.CloseDialog = result => closedWith = result;
				Assert.True(dialog.HasSpnIdentity);
				dialog.HasUpnIdentity = true;
				dialog.UpnIdentity = "eco@example.org";
				dialog.DefaultCommand.Execute(null);
				return closedWith;
			};

			viewModel.IdentitySettingsCommand.Execute(null);

			// Choosing UPN is expected to clear the SPN and DNS options and the view model's
			// SpnIdentity, so only one identity remains.
			Assert.True(closedWith);
			Assert.False(dialog.HasSpnIdentity);
			Assert.False(dialog.HasDnsIdentity);
			Assert.Null(viewModel.SpnIdentity);
			Assert.Equal("eco@example.org", viewModel.UpnIdentity);
		}

		[Fact]
		public void ImportsTheConnectionDataFromTheEcoClient()
		{
			// the paths of GetConnectionDataFromEco; under Mono they are file names
			var version = typeof(KostenartDto).Assembly.GetName().Version;
			// The user.config folder holds the client assembly's major and minor version, read
			// here from the KostenartDto assembly.
			var userConfig = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\TMG_Systemhaus_GmbH\eCo.exe_StrongName_zkv2ipwujfgtsh0oeicsra5jzmorvyap\{version.Major}.{version.Minor}.0.0\user.config";
			var ecoConfig = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)}\eCo\Client\eCo.exe.config";
			File.WriteAllText(ecoConfig, @"<configuration>
  <userSettings><Eco.Client.Properties.Settings><setting name='URL'><value>https://eco/app</value></setting></Eco.Client.Properties.Settings></userSettings>
  <applicationSettings><Eco.Client.Properties.Settings>
    <setting name='SpnIdentity'><value>HTTP/eco</value></setting>
    <setting name='UpnIdentity'><value>eco@example.org</value></setting>
  </Eco.Client.Properties.Settings></applicationSettings>
</configuration>");
			File.WriteAllText(userConfig, @"<configuration><userSettings><Eco.Client.Properties.Settings>
  <setting name='URL'><value>https://eco/user</value></setting>
</Eco.Client.Properties.Settings></userSettings></configuration>");
			try
			{
				var viewModel = new MainWindowViewModel();

				viewModel.ImportConnectionDataFromEcoCommand.Execute(null);

				// The URL from user.config must win over the one in the client's config, while
				// both identities come from its applicationSettings.
				Assert.Equal("https://eco/user", viewModel.ServiceUrl);
				Assert.Equal("HTTP/eco", viewModel.SpnIdentity);
				Assert.Equal("eco@example.org", viewModel.UpnIdentity);
			}
			finally
			{
				File.Delete(ecoConfig);
				File.Delete(userConfig);
			}
		}
	}
}
