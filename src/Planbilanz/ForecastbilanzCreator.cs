/*
 * Specializes BilanzCreator for ForecastbuchungDto by sending its Save and Delete hooks to the
 * channel executor's forecast-booking calls, with the constructor passing everything to the base
 * unchanged.
 */
namespace Planbilanz
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Eco.BusinessObjects.Business.Kostenart;
	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;
	using Planbilanz.Mappings;

	internal class ForecastbilanzCreator : BilanzCreator<ForecastbuchungDto>
	{
		public ForecastbilanzCreator(ChannelExecutor channelExecutor, int year, MainSettings mainSettings, IEnumerable<KostenartListDto> kostenartenBilanz, MappingsManager mappingsManager) :
			base(channelExecutor, year, mainSettings, kostenartenBilanz, mappingsManager)
		{
		}

		/// <summary>
		/// The int from SaveForecastbuchung is handed back unchanged.
		/// </summary>
		protected override async Task<int> Save(ForecastbuchungDto buchung) => await channelExecutor.SaveForecastbuchung(buchung);

		/// <summary>
		/// Only the booking's Id reaches the executor.
		/// </summary>
		protected override async Task Delete(ForecastbuchungDto buchung) => await channelExecutor.DeleteForecastbuchung(buchung.Id);
	}
}
