/*
 * An exception that reuses the inner exception's message and may carry the affected
 * PlanungsbuchungDto, or null.
 */
namespace Planbilanz
{
	using System;

	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;

	public class PlanbilanzException : Exception
	{
		public PlanbilanzException(Exception innerException, PlanungsbuchungDto buchung = null) : base(innerException.Message, innerException)
		{
			Buchung = buchung;
		}

		public PlanungsbuchungDto Buchung { get; set; }
	}
}
