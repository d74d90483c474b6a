/*
 * Dialog window that hands a data context implementing ICloseDialog an action which sets
 * DialogResult and closes the window, so the view model can end the dialog.
 */
namespace Planbilanz.Mappings
{
	using Presentation;
	using System.Windows;

	public partial class MappingsWindow : Window
	{
		public MappingsWindow()
		{
			InitializeComponent();

			DataContextChanged += OnDataContextChanged;
		}

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is ICloseDialog closeDialog)
			{
				closeDialog.CloseDialog = result =>
				{
					DialogResult = result;

					Close();
				};
			}
		}
	}
}
