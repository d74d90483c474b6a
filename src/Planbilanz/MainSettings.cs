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
		private string serviceUrl;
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
            this.Load();
        }
        private string GetXmlFilePath()
        {
            return Path.Combine(General.GetDataPath(), "settings.xml");
        }
        private void Load()
        {
            this.IsLoading = true;
            XElement[] array = General.GetXmlServiceDescendants(this.GetXmlFilePath(), this.serviceUrl).ToArray();
            for (int i = 0; i < array.Length; i++)
            {
                XElement xElement = array[i];
                string localName = xElement.Name.LocalName;
                if (!(localName == "KostenartWithoutMappingId"))
                {
                    if (localName == "KostenstelleSumsId")
                    {
                        if (int.TryParse(xElement.Value, out var num2))
                        {
                            this.KostenstelleSumsId = num2;
                        }
                    }
                }
                else if (int.TryParse(xElement.Value, out var num))
                {
                    this.KostenartWithoutMappingId = num;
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
            XElement xElement = new XElement("settings");
            General.KeepOtherXmlServices(xmlFilePath, this.serviceUrl, xElement);
            XElement xElement2 = new XElement("service");
            xElement2.SetAttributeValue("url", this.serviceUrl);
            xElement2.Add(new XElement("KostenartWithoutMappingId", this.KostenartWithoutMappingId.ToString()));
            xElement2.Add(new XElement("KostenstelleSumsId", this.KostenstelleSumsId.ToString()));
            xElement.Add(xElement2);
            xElement.Save(xmlFilePath);
        }
        private void OnPropertyChanged(string propertyName)
        {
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
