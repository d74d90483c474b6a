/*
 * Turns a sequence of exceptions into error items for display, and holds a close callback that the
 * window supplies once this model becomes its data context.
 */
using PropertyChanged;
using System;
using System.Collections.Generic;

namespace Planbilanz.ErrorList {
  [Presentation.Window(typeof(ErrorList.ErrorListWindow))]
  [AddINotifyPropertyChangedInterface]
  public class ErrorListViewModel : Presentation.ICloseDialog {
    public List<ErrorListItem> Errors { get; set; }
    public Action<bool?> CloseDialog { private get; set; }

    public ErrorListViewModel(IEnumerable<Exception> errors) {
      this.Errors = new List<ErrorListItem>();
      // A null sequence leaves an empty list instead of failing.
      if (errors != null) {
        foreach (var e in errors) {
          this.Errors.Add(ErrorListItem.FromException(e));
        }
      }
    }
  }
}
