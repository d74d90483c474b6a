namespace Planbilanz
{
	using System;
	using System.Windows;
	using Presentation;

	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();

			DataContext = new MainWindowViewModel { ShowDialog = ShowDataContextDialog };
		}

		/// <summary>
		/// Öffnet das Fenster, das das WindowAttribute des Datenkontexts nennt, als Dialog dieses Fensters.
		/// </summary>
		bool? ShowDataContextDialog(object dataContext)
		{
			var windowAttribute = (WindowAttribute)Attribute.GetCustomAttribute(dataContext.GetType(), typeof(WindowAttribute));
			var window = (Window)Activator.CreateInstance(windowAttribute.WindowType);
			window.Owner = this;
			window.DataContext = dataContext;

			return window.ShowDialog();
		}
	}
}
