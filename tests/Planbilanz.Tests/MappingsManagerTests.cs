/*
 * Tests MappingsManager with no ChannelExecutor on fixed GuV and Bilanz Kostenart lists. Load
 * builds a manager for a URL and loads what is stored under it. Save adds mappings, presses OK and
 * reports whether the dialog was closed with true. GUID URLs keep the tests' stored mappings
 * apart.
 */
namespace Planbilanz.Tests
{
	using System;
	using System.Linq;
	using Eco.BusinessObjects.Business;
	using Eco.BusinessObjects.Business.Kostenart;
	using Planbilanz.Mappings;
	using Xunit;

	public class MappingsManagerTests
	{
		private readonly KostenartListDto[] kostenartsGuV = { new KostenartListDto { Id = 400, Nummer = "4000" }, new KostenartListDto { Id = 401, Nummer = "4100" } };
		private readonly KostenartListDto[] kostenartsBilanz = { new KostenartListDto { Id = 100, Nummer = "1000" }, new KostenartListDto { Id = 101, Nummer = "3000" } };

		[Fact]
		public void KeepsTheMappingsPerServiceUrl()
		{
			var url = "http://eco-" + Guid.NewGuid();
			// Storing under a URL that extends the other checks that the two sets stay separate.
			// Both saves must close the dialog.
			Assert.True(Save(url + "/other", new Mapping { KostenartGuV = kostenartsGuV[1], KostenartBilanz = kostenartsBilanz[1], NBFinanz = NBFinanz.Finanzierung }));
			Assert.True(Save(url, new Mapping { KostenartGuV = kostenartsGuV[0], KostenartBilanz = kostenartsBilanz[0], NBFinanz = NBFinanz.Laufend }));

			var mapping = Assert.Single(Load(url).Mappings);
			var otherMapping = Assert.Single(Load(url + "/other").Mappings);

			// The tuples compare the KostenartListDto items by reference, so the loaded mappings
			// must point to the very instances passed to LoadMappings.
			Assert.Equal((kostenartsGuV[0], kostenartsBilanz[0], NBFinanz.Laufend), (mapping.KostenartGuV, mapping.KostenartBilanz, mapping.NBFinanz.Value));
			Assert.Equal((kostenartsGuV[1], kostenartsBilanz[1], NBFinanz.Finanzierung), (otherMapping.KostenartGuV, otherMapping.KostenartBilanz, otherMapping.NBFinanz.Value));
		}

		[Fact]
		public void VerifiesTheMappings()
		{
			var url = "http://eco-" + Guid.NewGuid();
			var complete = new Mapping { KostenartGuV = kostenartsGuV[0], KostenartBilanz = kostenartsBilanz[0], NBFinanz = NBFinanz.Laufend };
			var withoutNBFinanz = new Mapping { KostenartGuV = kostenartsGuV[1], KostenartBilanz = kostenartsBilanz[0] };
			var sameGuV = new Mapping { KostenartGuV = kostenartsGuV[0], KostenartBilanz = kostenartsBilanz[1], NBFinanz = NBFinanz.Investition };

			var manager = Load(url);
			manager.Mappings.Add(complete);
			Assert.True(manager.VerifyMappings(ignoreWarnings: false));
			Assert.Empty(manager.Findings);

			// A mapping without NBFinanz is only a warning. It fails verification when warnings
			// count and passes when they are ignored.
			manager.Mappings.Add(withoutNBFinanz);
			Assert.False(manager.VerifyMappings(ignoreWarnings: false));
			Assert.True(manager.VerifyMappings(ignoreWarnings: true));
			Assert.StartsWith("Warnung", Assert.Single(manager.Findings));

			manager.Mappings.Remove(withoutNBFinanz);
			// Two mappings of the same GuV Kostenart are an error, which fails even with warnings
			// ignored.
			manager.Mappings.Add(sameGuV);
			Assert.False(manager.VerifyMappings(ignoreWarnings: true));
			Assert.StartsWith("Fehler", Assert.Single(manager.Findings));

			// OK neither saves nor closes while an error stands
			Assert.False(Save(url, complete, sameGuV));
			Assert.Empty(Load(url).Mappings);
		}

		private MappingsManager Load(string url)
		{
			// Null is passed for the ChannelExecutor, so loading, verifying and saving must not
			// need the server.
			var manager = new MappingsManager(null, url);
			manager.LoadMappings(kostenartsGuV, kostenartsBilanz);
			return manager;
		}

		private bool Save(string url, params Mapping[] mappings)
		{
			var closedWith = false;
			var manager = Load(url);
			// Stays false unless CloseDialog is called with true.
			manager.CloseDialog = result => closedWith = result == true;
			mappings.ToList().ForEach(manager.Mappings.Add);
			manager.DefaultCommand.Execute(null);
			return closedWith;
		}
	}
}
