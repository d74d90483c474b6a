/*
 * Runs the Plan and Forecast balance creators end to end against an in-memory EcoServer hosted
 * over WCF on a free loopback port. xUnit builds a fresh instance for each test. The server gets
 * three Bilanzpositionen, four Kostenarten, two Kostenstellen and both rights. CreateCreator then
 * splits the Kostenarten as the main window does, stores and reloads one mapping, and builds the
 * creator. After Start is awaited with a ProgressbarModel, the tests check creator.Exceptions, the
 * bookings left on the server and the final progress.
 */
namespace Planbilanz.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Reflection;
	using System.ServiceModel;
	using System.Threading.Tasks;
	using Eco.BusinessObjects;
	using Eco.BusinessObjects.Business;
	using Eco.BusinessObjects.Business.Kostenart;
	using Eco.BusinessObjects.Business.Kostenstelle;
	using Eco.BusinessObjects.Controlling.Bilanz.Bilanzposition;
	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;
	using Eco.BusinessObjects.Views.Controlling.Finanzcontrolling;
	using Eco.Server;
	using Eco.Shared.Functions.ControllingFunctions;
	using Planbilanz.Mappings;
	using Planbilanz.Presentation;
	using Xunit;

	public class BilanzCreatorTests : IDisposable
	{
		/// <summary>
		/// The planning year the creators work on; the server's SystemYear is one below it.
		/// </summary>
		private const int Year = 2027;
		private readonly EcoServer server = new EcoServer { SystemYear = 2026 };
		private readonly ServiceHost host;
		private readonly string url;
		private readonly ChannelExecutor channelExecutor;

		public BilanzCreatorTests()
		{
			// Port 0 lets the OS pick a free port, which is read back and released so the
			// ServiceHost can listen on it.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/eco";
			listener.Stop();

			// Raises BasicHttpBinding's default limit of 65536 bytes per received message.
			var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
			// A ServiceHost built from an instance uses that one object for every call, which WCF
			// allows only with InstanceContextMode.Single, as EcoServer declares. This is why the
			// test can seed and inspect server directly.
			host = new ServiceHost(server, new Uri(url));
			host.AddServiceEndpoint(typeof(IEcoService), binding, "");
			host.Open();

			// Mono's WCF can't open ChannelExecutor's WSHttpBinding: it gets a factory for the stand-in's binding.
			channelExecutor = new ChannelExecutor(url, null, null);
			// The private field is found by name, so renaming it makes GetField return null and
			// this line throw a NullReferenceException.
			typeof(ChannelExecutor).GetField("channelFactory", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(channelExecutor, new ChannelFactory<IEcoService>(binding, new EndpointAddress(url)));

			// Ids 1 to 3 cover Aktiv, Passiv and GuV. Through BilanzpositionId, Kostenart 100 is
			// Aktiv, 101 is Passiv, and 400 and 401 are GuV.
			server.Bilanzpositionen.Add(new BilanzpositionDto { Id = 1, Gruppe = BilanzpositionListBaseDto.Bilanzgruppe.Aktiv });
			server.Bilanzpositionen.Add(new BilanzpositionDto { Id = 2, Gruppe = BilanzpositionListBaseDto.Bilanzgruppe.Passiv });
			server.Bilanzpositionen.Add(new BilanzpositionDto { Id = 3, Gruppe = BilanzpositionListBaseDto.Bilanzgruppe.GuV });
			server.Kostenarten.Add(new KostenartDto { Id = 100, Nummer = "1000", Bezeichnung = "Bank", BilanzpositionId = 1 });
			server.Kostenarten.Add(new KostenartDto { Id = 101, Nummer = "3000", Bezeichnung = "Finanzmittel", BilanzpositionId = 2 });
			server.Kostenarten.Add(new KostenartDto { Id = 400, Nummer = "4000", Bezeichnung = "Umsatz", BilanzpositionId = 3 });
			server.Kostenarten.Add(new KostenartDto { Id = 401, Nummer = "4100", Bezeichnung = "Sonstiges", BilanzpositionId = 3 });
			// Seed puts every booking on Kostenstelle 1. Kostenstelle 2 is the one CreateCreator
			// passes as KostenstelleSumsId.
			server.Kostenstellen.Add(new KostenstelleListDto { Id = 1, Nummer = "100", Bezeichnung = "Verwaltung" });
			server.Kostenstellen.Add(new KostenstelleListDto { Id = 2, Nummer = "900", Bezeichnung = "Summen" });
			// CreateCreator asserts the Plan right before it builds anything.
			server.CurrentPerson.Functions.Add(FinanzcontrollingFunctions.Plan.Id);
			server.CurrentPerson.Functions.Add(FinanzcontrollingFunctions.Forecast.Id);
		}

		/// <summary>
		/// xUnit calls this after each test, so every test's host is closed and its port freed.
		/// </summary>
		public void Dispose() => host.Close();

		/// <summary>
		/// The same scenario runs for both creators. T is the booking type the creator handles, and
		/// TOther is the other type, whose AUTO booking must survive.
		/// </summary>
		[Fact]
		public Task CreatesThePlanbilanzbuchungen() => CreatesTheBilanzbuchungen<PlanbuchungDto, ForecastbuchungDto>(
			(mainSettings, kostenartsBilanz, mappingsManager) => new PlanbilanzCreator(channelExecutor, Year, mainSettings, kostenartsBilanz, mappingsManager));

		[Fact]
		public Task CreatesTheForecastbilanzbuchungen() => CreatesTheBilanzbuchungen<ForecastbuchungDto, PlanbuchungDto>(
			(mainSettings, kostenartsBilanz, mappingsManager) => new ForecastbilanzCreator(channelExecutor, Year, mainSettings, kostenartsBilanz, mappingsManager));

		[Fact]
		public async Task EndsWithAnErrorWhenTheBasisHasNoBookings()
		{
			// The only booking lies in Year + 1, so the basis for Year is empty. The run must
			// report exactly that message and leave the seeded booking in place.
			Seed<PlanbuchungDto>(1, 401, 200, Year + 1);
			var creator = CreateCreator((mainSettings, kostenartsBilanz, mappingsManager) => new PlanbilanzCreator(channelExecutor, Year, mainSettings, kostenartsBilanz, mappingsManager));

			await creator.Start(new ProgressbarModel());

			Assert.Equal("Keine Buchungen in ausgewählter Basis.", Assert.Single(creator.Exceptions).Message);
			Assert.Equal(1, Assert.Single(server.Buchungen).Id);
		}

		[Fact]
		public async Task ReportsABookingThatFailsValidation()
		{
			Seed<PlanbuchungDto>(1, 401, 200, Year);
			var creator = CreateCreator((mainSettings, kostenartsBilanz, mappingsManager) =>
			{
				// Without a sums Kostenstelle, the created booking fails
				// PlanungsbuchungDto.Validate with the missing-Kostenstelle message. Its expected
				// amount, -200, is the seeded 200 negated.
				mainSettings.KostenstelleSumsId = 0;
				return new PlanbilanzCreator(channelExecutor, Year, mainSettings, kostenartsBilanz, mappingsManager);
			});

			await creator.Start(new ProgressbarModel());

			// The failure must be collected in Exceptions, carrying the rejected booking, instead
			// of being thrown from Start.
			var exception = Assert.IsType<PlanbilanzException>(Assert.Single(creator.Exceptions));
			Assert.Equal(("Keine Kostenstelle angegeben.", -200m), (exception.Message, exception.Buchung.Betrag));
			// Nothing is saved, so the seed stays the only booking.
			Assert.Single(server.Buchungen);
		}

		/// <summary>
		/// Expects only id 3, an AUTO booking of type T in Year, to be deleted. Id 9 is AUTO too
		/// but of type TOther, so it stays. The two created bookings are appended after the
		/// remaining eight. The counter booking is on Kostenart 100 for -1000, with Text and
		/// Periode from booking 4, which is on the mapped 400. The sum booking is on 101 and
		/// Kostenstelle 2 for -230, the negated 200 + 30 of bookings 5 and 6. Bookings 7 (AB) and 8
		/// (Year + 1) must not count, while the pairs 1/2 and 4/counter net to zero. Progress must
		/// end at 95, compared to six decimals.
		/// </summary>
		private async Task CreatesTheBilanzbuchungen<T, TOther>(Func<MainSettings, IEnumerable<KostenartListDto>, MappingsManager, BilanzCreator> create)
			where T : PlanungsbuchungDto, new()
			where TOther : PlanungsbuchungDto, new()
		{
			Seed<T>(1, 401, 50, Year);
			Seed<T>(2, 401, -50, Year, storniertId: 1);
			Seed<T>(3, 100, 999, Year, "AUTO");
			Seed<T>(4, 400, 1000, Year).Text = "Umsatz";
			Seed<T>(5, 401, 200, Year);
			Seed<T>(6, 100, 30, Year);
			Seed<T>(7, 401, 5000, Year, "AB");
			Seed<T>(8, 401, 7777, Year + 1);
			Seed<TOther>(9, 100, 999, Year, "AUTO");
			var creator = CreateCreator(create);
			var progressbarModel = new ProgressbarModel();

			await creator.Start(progressbarModel);

			Assert.Empty(creator.Exceptions);
			Assert.Equal(new[] { 1, 2, 4, 5, 6, 7, 8, 9 }, server.Buchungen.Take(8).Select(b => b.Id));
			var created = server.Buchungen.Skip(8).Cast<T>().ToArray();
			Assert.Equal(2, created.Length);
			Assert.Equal((100, -1000m, NBFinanz.Laufend, "[AUTO] Umsatz", "AUTO", new DateTime(Year, 3, 1)),
				(created[0].Kostenart.Id, created[0].Betrag, created[0].NBFinanz.Value, created[0].Text, created[0].Quelle, created[0].Periode));
			Assert.Equal((101, 2, -230m, "[AUTO] Veränderung des Finanzmittelbestandes"),
				(created[1].Kostenart.Id, created[1].Kostenstelle.Id, created[1].Betrag, created[1].Text));
			Assert.Equal(95, progressbarModel.Value, 6);
		}

		/// <summary>
		/// Prepares a creator as the app would after connecting. It splits the Kostenarten into GuV
		/// and Bilanz lists and saves one mapping through a first MappingsManager's OK command. A
		/// second manager loads that mapping, so the creator gets mappings that went through
		/// storage.
		/// </summary>
		private BilanzCreator CreateCreator(Func<MainSettings, IEnumerable<KostenartListDto>, MappingsManager, BilanzCreator> create)
		{
			Assert.True(channelExecutor.CurrentPerson.Satisfies(FinanzcontrollingFunctions.Plan));

			// the Kostenarten split as connecting does it
			var viewModel = new MainWindowViewModel();
			// .Result blocks on both async calls. The private method is looked up by string, so
			// renaming it makes GetMethod return null and Invoke throw.
			typeof(MainWindowViewModel).GetMethod("LoadKostenarts", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(viewModel, new object[] { channelExecutor.GetKostenartPreviewListAsync(false).Result, channelExecutor.GetBaseObjectsAsync().Result });
			// MainSettings and MappingsManager keep their data per service URL, so a fresh GUID
			// path keeps each test's saved settings and mappings apart.
			var serviceUrl = url + "/" + Guid.NewGuid();
			// The sum booking is expected on exactly these two ids: Kostenart 101 and Kostenstelle
			// 2.
			var mainSettings = new MainSettings(serviceUrl) { KostenartWithoutMappingId = 101, KostenstelleSumsId = 2 };

			// The no-op delegate stands in for closing the dialog, which DefaultCommand does once
			// the mappings are valid.
			var editedMappings = new MappingsManager(channelExecutor, serviceUrl) { CloseDialog = result => { } };
			editedMappings.LoadMappings(viewModel.KostenartsGuV, viewModel.KostenartsBilanz);
			// Maps the first GuV Kostenart to the first Bilanz Kostenart with Laufend. The
			// scenario's expected counter booking, Kostenart 100 for booking 4 on 400, shows these
			// are 400 and 100.
			editedMappings.Mappings.Add(new Mapping { KostenartGuV = editedMappings.KostenartsGuV.First(), KostenartBilanz = editedMappings.KostenartsBilanz.First(), NBFinanz = NBFinanz.Laufend });
			editedMappings.DefaultCommand.Execute(null);

			var mappingsManager = new MappingsManager(channelExecutor, serviceUrl);
			mappingsManager.LoadMappings(viewModel.KostenartsGuV, viewModel.KostenartsBilanz);
			// The single mapping is complete and unique, so verification must pass even when
			// warnings count.
			Assert.True(mappingsManager.VerifyMappings(ignoreWarnings: false));
			return create(mainSettings, viewModel.KostenartsBilanz, mappingsManager);
		}

		/// <summary>
		/// Adds the booking straight to the server's list with the given id, on Kostenstelle 1 and
		/// with Periode in March of the given year.
		/// </summary>
		private T Seed<T>(int id, int kostenartId, decimal betrag, int year, string quelle = null, int? storniertId = null) where T : PlanungsbuchungDto, new()
		{
			var buchung = new T
			{
				Id = id,
				Kostenart = new ControllingKostenartListDto { Id = kostenartId },
				Kostenstelle = server.Kostenstellen[0],
				Betrag = betrag,
				Periode = new DateTime(year, 3, 1),
				Quelle = quelle,
				StorniertId = storniertId,
			};
			server.Buchungen.Add(buchung);
			return buchung;
		}
	}
}
