/*
 * Runs each IEcoService call over WCF on a fresh channel taken from one shared ChannelFactory,
 * which is built and opened on first use. The channel is closed after a successful call and
 * aborted if the call throws, and the exception is then rethrown. The async members wrap the
 * synchronous call in Task.Run, so the blocking call runs on the thread pool.
 */
namespace Planbilanz
{
	using Serialize.Linq.Nodes;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.Threading.Tasks;
	using Eco.BusinessObjects;
	using Eco.BusinessObjects.Business;
	using Eco.BusinessObjects.Business.Kostenart;
	using Eco.BusinessObjects.Business.Kostenstelle;
	using Eco.BusinessObjects.Common;
	using Eco.BusinessObjects.Controlling.Bilanz.Bilanzposition;
	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;
	using Eco.BusinessObjects.Staff;

	public class ChannelExecutor
	{
		private readonly string serviceUrl;
		private readonly string spnIdentity;
		private readonly string upnIdentity;

		/// <summary>
		/// Stays null until the ChannelFactory property is first read. After that, the opened
		/// factory is reused for every channel.
		/// </summary>
		private ChannelFactory<IEcoService> channelFactory;

		public ChannelExecutor(string serviceUrl, string spnIdentity, string upnIdentity)
		{
			this.serviceUrl = serviceUrl;
			this.spnIdentity = spnIdentity;
			this.upnIdentity = upnIdentity;
		}

		/// <summary>
		/// The binding is built only on first access, so the constructor just stores the three
		/// strings.
		/// </summary>
		private ChannelFactory<IEcoService> ChannelFactory {
			get
			{
				if (channelFactory == null)
				{
					channelFactory = GetChannelFactory();
					channelFactory.Open();
				}

				return channelFactory;
			}
		}

		private ChannelFactory<IEcoService> GetChannelFactory()
		{
			var serviceUri = new Uri(serviceUrl);
			EndpointIdentity endpointIdentity;
			// Identity precedence: a non-empty SPN wins over the UPN. If both are null or empty,
			// the URL's DNS host name becomes the expected identity.
			if (!string.IsNullOrEmpty(spnIdentity))
			{
				endpointIdentity = EndpointIdentity.CreateSpnIdentity(spnIdentity);
			}
			else if (!string.IsNullOrEmpty(upnIdentity))
			{
				endpointIdentity = EndpointIdentity.CreateUpnIdentity(upnIdentity);
			}
			else
			{
				endpointIdentity = EndpointIdentity.CreateDnsIdentity(serviceUri.DnsSafeHost);
			}

			var endpointAddress = new EndpointAddress(serviceUri, endpointIdentity);
			// The second argument enables a reliable session. Transport security is combined with
			// Windows message credentials. The maximum message size is Int32.MaxValue, so large
			// result lists are not rejected. Opening may take 15 seconds and sending 90.
			var binding = new WSHttpBinding(SecurityMode.TransportWithMessageCredential, true)
			{
				MaxReceivedMessageSize = Int32.MaxValue,
				OpenTimeout = TimeSpan.FromSeconds(15),
				SendTimeout = TimeSpan.FromSeconds(90),
				Security =
				{
					Message =
					{
						ClientCredentialType = MessageCredentialType.Windows,
					},
				},
			};

			return new ChannelFactory<IEcoService>(binding, endpointAddress);
		}

		private void Execute(Action<IEcoService> action)
		{
			// Each call gets its own channel, while the factory is shared.
			var client = ChannelFactory.CreateChannel();
			try
			{
				// Close is reached only after the action succeeds. A channel that threw is aborted
				// instead, because closing a faulted channel can throw again and hide the original
				// exception.
				action(client);
				((IChannel)client).Close();
			}
			catch
			{
				((IChannel)client).Abort();
				throw;
			}
		}

		private T Execute<T>(Func<IEcoService, T> action)
		{
			var client = ChannelFactory.CreateChannel();
			try
			{
				// The result is captured before Close, so a failing Close still aborts and
				// rethrows.
				T result = action(client);
				((IChannel)client).Close();
				return result;
			}
			catch
			{
				((IChannel)client).Abort();
				throw;
			}
		}

		/// <summary>
		/// This is synchronous, and every read of the property makes a remote call.
		/// </summary>
		public LoginPersonDto CurrentPerson => Execute(s => s.GetCurrentPerson());

		public async Task<KostenartEditorDto> GetKostenart(int id) => await Task.Run(() => Execute(s => s.GetKostenart(id)));

		/// <summary>
		/// Filtering and sorting run after the channel is closed. Objects that are not
		/// KostenstellePreviewDto are dropped, and the rest are ordered by Nummer.
		/// </summary>
		public async Task<IEnumerable<KostenstellePreviewDto>> GetKostenstelles() =>
			await Task.Run(() => Execute(s => s.GetKostenstellePreviewList(false))
				.Objects
				.OfType<KostenstellePreviewDto>()
				.OrderBy(k => k.Nummer)
				.ToArray());

		/// <summary>
		/// Unlike GetKostenstelles, the projection runs inside the call, before Close, and the
		/// result is not sorted.
		/// </summary>
		public async Task<IEnumerable<BilanzpositionPreviewDto>> GetBilanzpositions() =>
			await Task.Run(() => Execute(s => s.GetBilanzpositionPreviewList(false)
				.Objects
				.OfType<BilanzpositionPreviewDto>()
				.ToArray()));

		/// <summary>
		/// The cast throws InvalidCastException if the returned Dto is not a BilanzpositionDto.
		/// </summary>
		public async Task<BilanzpositionDto> GetBilanzposition(int id) => await Task.Run(() => (BilanzpositionDto)Execute(s => s.GetBilanzposition(id)).Dto);

		public async Task<ListDto<BuchungDto>> SearchBuchungen(ExpressionNode expressionNode, int count = -1)
		{
			// The count, including the default of -1, and the two false flags are passed through
			// unchanged.
			return await Task.Run(() => Execute(s => s.SearchBuchungen(expressionNode, count, false, false)));
		}

		public async Task DeletePlanbuchung(int buchungId, string description = "") => await Task.Run(() => Execute(s => s.DeletePlanbuchung(buchungId, description)));

		public async Task DeleteForecastbuchung(int buchungId, string description = "") => await Task.Run(() => Execute(s => s.DeleteForecastbuchung(buchungId, description)));

		public async Task<int> SavePlanbuchung(PlanbuchungDto planbuchungDto) => await Task.Run(() => Execute(s => s.SavePlanbuchung(planbuchungDto)));

		public async Task<int> SaveForecastbuchung(ForecastbuchungDto forecastbuchungDto) => await Task.Run(() => Execute(s => s.SaveForecast(forecastbuchungDto)));

		public async Task<SystemSettingsDto> GetSettingsAsync() => await Task.Run(() => Execute(s => s.GetSettings()));

		public async Task<ListDto<KostenartPreviewBaseDto>> GetKostenartPreviewListAsync(bool showDeletedItems) =>
			await Task.Run(() => Execute(s => s.GetKostenartPreviewList(showDeletedItems)));

		public async Task<BaseObjectsDto> GetBaseObjectsAsync() => await Task.Run(() => Execute(s => s.GetBaseObjects()));
	}
}
