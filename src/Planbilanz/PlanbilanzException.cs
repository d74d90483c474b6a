namespace Planbilanz
{
	using System;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Ink;
	using System.Windows.Markup;
	using System.Windows.Media.Animation;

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
