namespace Planbilanz
{
	using System.Windows;

	public partial class App : Application
	{
	}
}
