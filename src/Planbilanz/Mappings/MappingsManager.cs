/*
 * Holds the GuV-to-Bilanz Kostenart mappings of one service URL in an observable collection, read
 * from and written to mappings.xml under the data path. LoadMappings must run first: it stores
 * both Kostenart lists and rebuilds Mappings from this service's XML entries. DefaultCommand
 * verifies with warnings ignored. Only if that passes does it save and then close the dialog
 * through CloseDialog, which the hosting window assigns. Findings holds the messages of the latest
 * verification.
 */
namespace Planbilanz.Mappings
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Windows.Input;
	using System.Xml.Linq;
	using Eco.BusinessObjects.Business;
	using Eco.BusinessObjects.Business.Kostenart;
	using Planbilanz.Presentation;
	using PropertyChanged;

	/// <summary>
	/// Die Zuordnungen GuV-Kostenart -> Bilanz-Kostenart + NBFinanz, je Service-URL in mappings.xml gespeichert.
	/// </summary>
	[Window(typeof(MappingsWindow))]
	[AddINotifyPropertyChangedInterface]
	public class MappingsManager : ICloseDialog
	{
		private readonly ChannelExecutor channelExecutor;
		private readonly string serviceUrl;

		public MappingsManager(ChannelExecutor channelExecutor, string serviceUrl)
		{
			this.channelExecutor = channelExecutor;
			this.serviceUrl = serviceUrl;
			DefaultCommand = new RelayCommand(OnDefault);
		}

		public ObservableCollection<Mapping> Mappings { get; } = new ObservableCollection<Mapping>();

		public IEnumerable<KostenartListDto> KostenartsGuV { get; private set; }

		public IEnumerable<KostenartListDto> KostenartsBilanz { get; private set; }

		public List<string> Findings { get; private set; } = new List<string>();

		public ICommand DefaultCommand { get; }

		/// <summary>
		/// OnDefault calls this without a null check, so it must be assigned before DefaultCommand
		/// runs.
		/// </summary>
		public Action<bool?> CloseDialog { private get; set; }

		private string GetXmlFilePath() => Path.Combine(General.GetDataPath(), "mappings.xml");

		public void LoadMappings(IEnumerable<KostenartListDto> kostenartsGuV, IEnumerable<KostenartListDto> kostenartsBilanz)
		{
			KostenartsGuV = kostenartsGuV;
			KostenartsBilanz = kostenartsBilanz;
			Mappings.Clear();
			foreach (var xElement in General.GetXmlServiceDescendants(GetXmlFilePath(), serviceUrl).Where(x => x.Name.LocalName == "mapping"))
			{
				// An id that matches no listed Kostenart gives null, as does the 0 that Save
				// writes for a missing one. An empty or unparsable nbFinanz gives a null NBFinanz.
				// A missing guv or bilanz attribute makes the int cast throw.
				Mappings.Add(new Mapping
				{
					KostenartGuV = KostenartsGuV.FirstOrDefault(k => k.Id == (int)xElement.Attribute("guv")),
					KostenartBilanz = KostenartsBilanz.FirstOrDefault(k => k.Id == (int)xElement.Attribute("bilanz")),
					NBFinanz = Enum.TryParse<NBFinanz>((string)xElement.Attribute("nbFinanz"), out var nbFinanz) ? nbFinanz : (NBFinanz?)null,
				});
			}
		}

		private void Save()
		{
			var xmlFilePath = GetXmlFilePath();
			var xElement = new XElement("mappings");
			// Save rebuilds the whole file: a new root is handed to General.KeepOtherXmlServices,
			// then a fresh service element for this URL is added and the file is overwritten.
			General.KeepOtherXmlServices(xmlFilePath, serviceUrl, xElement);
			// A null Kostenart is written as id 0 and a null NBFinanz as an empty string, so
			// incomplete rows are kept across a save.
			xElement.Add(new XElement("service", new XAttribute("url", serviceUrl), Mappings.Select(m => new XElement("mapping",
				new XAttribute("guv", m.KostenartGuV?.Id ?? 0),
				new XAttribute("bilanz", m.KostenartBilanz?.Id ?? 0),
				new XAttribute("nbFinanz", m.NBFinanz?.ToString() ?? string.Empty)))));
			xElement.Save(xmlFilePath);
		}

		/// <summary>
		/// Fehler: eine GuV-Kostenart ist mehrfach zugeordnet. Warnung: einer Zuordnung fehlt GuV-Kostenart, Bilanz-Kostenart oder NBFinanz.
		/// </summary>
		/// <returns>false bei Fehlern, und bei Warnungen, sofern sie nicht ignoriert werden.</returns>
		public bool VerifyMappings(bool ignoreWarnings)
		{
			// Example: GuV ids 5, 5 and 7 form one group of two, giving one error that names the
			// first row's Nummer. Rows without a GuV Kostenart are skipped here and only warned
			// about.
			var errors = Mappings.Where(m => m.KostenartGuV != null).GroupBy(m => m.KostenartGuV.Id).Where(g => g.Count() > 1)
				.Select(g => $"Fehler: Die GuV-Kostenart {g.First().KostenartGuV.Nummer} ist mehrfach zugeordnet.").ToList();
			var warnings = Mappings.Where(m => m.KostenartGuV == null || m.KostenartBilanz == null || m.NBFinanz == null)
				.Select(m => $"Warnung: Der Zuordnung {m.KostenartGuV?.Nummer} -> {m.KostenartBilanz?.Nummer} fehlt GuV-Kostenart, Bilanz-Kostenart oder NBFinanz.").ToList();
			// Errors come before warnings, and each call replaces the previous list.
			Findings = errors.Concat(warnings).ToList();
			return !errors.Any() && (ignoreWarnings || !warnings.Any());
		}

		void OnDefault(object parameter)
		{
			// Only errors block saving here. On failure nothing is saved and the dialog stays
			// open.
			if (VerifyMappings(ignoreWarnings: true))
			{
				Save();
				CloseDialog(true);
			}
		}
	}
}
