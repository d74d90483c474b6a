/*
 * Stores two integer settings per service URL in settings.xml under the data path, loading them
 * when constructed and rewriting the file whenever either one changes. Load reads this service's
 * elements through the General helpers and assigns them through the property setters. The
 * IsLoading flag stays true during that pass so the setters' Save calls return early instead of
 * writing back the file being read. Save rebuilds the whole file: other services' entries first,
 * then this service's element.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Planbilanz
{
	public class MainSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// Keys which service section of the file this instance reads and writes; it is set once in
		/// the constructor.
		/// </summary>
		private string serviceUrl;
		/// <summary>
		/// True only while Load runs, which makes Save a no-op.
		/// </summary>
		private bool isLoading;
		private int kostenartWithoutMappingId;
		private int kostenstelleSumsId;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }
            set
            {
                if (this.isLoading == value)
                {
                    return;
                }
                this.isLoading = value;
                this.OnPropertyChanged("IsLoading");
            }
        }
		public int KostenartWithoutMappingId
		{
			get
			{
				return this.kostenartWithoutMappingId;
			}
			set
			{
				// Assigning the current value returns here, so no save happens.
				if (this.kostenartWithoutMappingId == value)
				{
					return;
				}
				this.kostenartWithoutMappingId = value;
				this.OnPropertyChanged("KostenartWithoutMappingId");
			}
		}
		public int KostenstelleSumsId
		{
			get
			{
				return this.kostenstelleSumsId;
			}
			set
			{
				if (this.kostenstelleSumsId == value)
				{
					return;
				}
				this.kostenstelleSumsId = value;
				this.OnPropertyChanged("KostenstelleSumsId");
			}
		}
        public MainSettings(string serviceUrl)
        {
            this.IsLoading = false;
            this.serviceUrl = serviceUrl;
            // Load runs after serviceUrl is set because both reading and saving select entries by
            // it.
            this.Load();
        }
        private string GetXmlFilePath()
        {
            return Path.Combine(General.GetDataPath(), "settings.xml");
        }
        private void Load()
        {
            this.IsLoading = true;
            XElement[] elements = General.GetXmlServiceDescendants(this.GetXmlFilePath(), this.serviceUrl).ToArray();
            for (int i = 0; i < elements.Length; i++)
            {
                XElement xElement = elements[i];
                string localName = xElement.Name.LocalName;
                // Unrecognised element names are skipped. A value that fails int.TryParse, such as
                // "abc", leaves the property unchanged, so a fresh instance keeps 0.
                if (localName != "KostenartWithoutMappingId")
                {
                    if (localName == "KostenstelleSumsId")
                    {
                        if (int.TryParse(xElement.Value, out var kostenstelleId))
                        {
                            this.KostenstelleSumsId = kostenstelleId;
                        }
                    }
                }
                else if (int.TryParse(xElement.Value, out var kostenartId))
                {
                    this.KostenartWithoutMappingId = kostenartId;
                }
            }
            this.IsLoading = false;
        }
        private void Save()
        {
            if (this.IsLoading)
            {
                return;
            }
            string xmlFilePath = this.GetXmlFilePath();
            XElement settingsElement = new XElement("settings");
            // Other services' entries are copied into the new root before this service's element
            // is added, so this service ends up last.
            General.KeepOtherXmlServices(xmlFilePath, this.serviceUrl, settingsElement);
            XElement serviceElement = new XElement("service");
            serviceElement.SetAttributeValue("url", this.serviceUrl);
            serviceElement.Add(new XElement("KostenartWithoutMappingId", this.KostenartWithoutMappingId.ToString()));
            serviceElement.Add(new XElement("KostenstelleSumsId", this.KostenstelleSumsId.ToString()));
            settingsElement.Add(serviceElement);
            // Overwrites the entire file with the rebuilt tree.
            settingsElement.Save(xmlFilePath);
        }
        private void OnPropertyChanged(string propertyName)
        {
            // Only the two setting names trigger a save, so toggling IsLoading never writes the
            // file.
            if (this.IsSettingsProperty(propertyName))
            {
                this.Save();
            }
        }
        private bool IsSettingsProperty(string propertyName)
        {
            return propertyName == "KostenartWithoutMappingId"
                || propertyName == "KostenstelleSumsId";
        }
    }
}
