/*
 * Plan variant of BilanzCreator: it stores and removes PlanbuchungDto bookings by forwarding them
 * to the ChannelExecutor's Planbuchung calls.
 */
namespace Planbilanz
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Planbilanz.Mappings;
	using Eco.BusinessObjects.Business.Kostenart;
	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;

	internal class PlanbilanzCreator : BilanzCreator<PlanbuchungDto>
	{
		public PlanbilanzCreator(ChannelExecutor channelExecutor, int year, MainSettings mainSettings, IEnumerable<KostenartListDto> kostenartenBilanz, MappingsManager mappingsManager) :
			base(channelExecutor, year, mainSettings, kostenartenBilanz, mappingsManager)
		{
		}

		/// <summary>
		/// Returns the int the service reports for the saved booking.
		/// </summary>
		protected override async Task<int> Save(PlanbuchungDto buchung) => await channelExecutor.SavePlanbuchung(buchung);

		/// <summary>
		/// Only the Id is sent, with an empty description.
		/// </summary>
		protected override async Task Delete(PlanbuchungDto buchung) => await channelExecutor.DeletePlanbuchung(buchung.Id);
	}
}
