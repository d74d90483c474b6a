/*
 * Gives any data context implementing ICloseDialog a callback that sets this window's dialog
 * result and closes it, so the view model can end the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using PropertyChanged;
using Planbilanz.Presentation;

namespace Planbilanz.ErrorList {
  /// <summary>
  /// Interaction logic for ErrorListWindow.xaml
  /// </summary>
  public partial class ErrorListWindow : Window {

    public ErrorListWindow() {
      InitializeComponent();

      DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
      if (e.NewValue is ICloseDialog closer) {
        closer.CloseDialog = result => {
          // WPF throws here unless the window was opened with ShowDialog.
          DialogResult = result;
          Close();
        };
      }
    }
  }
}
