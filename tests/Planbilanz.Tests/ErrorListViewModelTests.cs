/*
 * Checks that ErrorListViewModel makes one row per exception, in order. A PlanbilanzException
 * yields its message plus the Periode, Text and Betrag of its booking. Any other exception yields
 * only its message, with null booking fields.
 */
namespace Planbilanz.Tests
{
	using System;
	using Eco.BusinessObjects.Controlling.Finanzcontrolling.Buchungen;
	using Planbilanz.ErrorList;
	using Xunit;

	public class ErrorListViewModelTests
	{
		[Fact]
		public void ListsTheMessagesAndTheFailedBookings()
		{
			var buchung = new PlanbuchungDto { Periode = new DateTime(2027, 3, 1), Text = "[AUTO] Umsatz", Betrag = -1000 };

			var errors = new ErrorListViewModel(new Exception[]
			{
				new PlanbilanzException(new InvalidOperationException("Speichern fehlgeschlagen"), buchung),
				new TimeoutException("Zeitüberschreitung"),
			}).Errors;

			Assert.Equal(("Speichern fehlgeschlagen", (DateTime?)new DateTime(2027, 3, 1), "[AUTO] Umsatz", (decimal?)-1000m),
				(errors[0].Message, errors[0].Periode, errors[0].Text, errors[0].Betrag));
			Assert.Equal("Zeitüberschreitung", errors[1].Message);
			Assert.Null(errors[1].Periode);
			Assert.Null(errors[1].Text);
			Assert.Null(errors[1].Betrag);
		}
	}
}
