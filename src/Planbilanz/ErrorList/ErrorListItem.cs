/*
 * Turns an exception into an error-list row. The message is always copied. Periode, Text and
 * Betrag are filled only from a PlanbilanzException that carries a Buchung.
 */
using System;

namespace Planbilanz.ErrorList {
  public class ErrorListItem {
    public string Message { get; set; }
    public DateTime? Periode { get; set; }
    public string Text { get; set; }
    public decimal? Betrag { get; set; }

    public static ErrorListItem FromException(Exception exception) {
      var buchung = (exception as PlanbilanzException)?.Buchung;
      return new ErrorListItem {
        Message = exception.Message,
        Periode = buchung?.Periode,
        Text = buchung?.Text,
        Betrag = buchung?.Betrag
      };
    }
  }
}
