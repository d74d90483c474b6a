/*
 * One mapping row: a GuV Kostenart, its Bilanz Kostenart and an NBFinanz, each of which may be
 * null.
 */
namespace Planbilanz.Mappings
{
	using Eco.BusinessObjects.Business;
	using Eco.BusinessObjects.Business.Kostenart;

	public class Mapping
	{
		public KostenartListDto KostenartGuV { get; set; }

		public KostenartListDto KostenartBilanz { get; set; }

		public NBFinanz? NBFinanz { get; set; }
	}
}
