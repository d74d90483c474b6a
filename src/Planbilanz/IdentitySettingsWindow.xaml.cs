/*
 * Window that gives any ICloseDialog data context a callback, which sets DialogResult from its
 * argument and then closes the window.
 */
namespace Planbilanz
{
	using Presentation;
	using System.Windows;

	public partial class IdentitySettingsWindow : Window
	{
		public IdentitySettingsWindow()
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
