/*
 * Checks that MainSettings stores its two ids per service URL. Values set for two URLs, one
 * extending the other, must read back unmixed from new instances.
 */
namespace Planbilanz.Tests
{
	using System;
	using Xunit;

	public class MainSettingsTests
	{
		[Fact]
		public void KeepsTheSettingsPerServiceUrl()
		{
			var url = "http://eco-" + Guid.NewGuid();
			var otherUrl = url + "/other";
			// These instances are dropped at once, so setting the properties alone must persist
			// the values.
			new MainSettings(otherUrl) { KostenartWithoutMappingId = 7, KostenstelleSumsId = 8 };
			new MainSettings(url) { KostenartWithoutMappingId = 17, KostenstelleSumsId = 18 };

			var settings = new MainSettings(url);
			var otherSettings = new MainSettings(otherUrl);

			Assert.Equal(17, settings.KostenartWithoutMappingId);
			Assert.Equal(18, settings.KostenstelleSumsId);
			Assert.Equal(7, otherSettings.KostenartWithoutMappingId);
			Assert.Equal(8, otherSettings.KostenstelleSumsId);
		}
	}
}
