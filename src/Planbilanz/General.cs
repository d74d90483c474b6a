namespace Planbilanz
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml.Linq;

	public static class General
	{
		/// <summary>
		/// The folder under the user's application data is created on first use, so callers can
		/// write to it directly.
		/// </summary>
		public static string GetDataPath()
		{
			var dataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Planbilanz");
			if (!Directory.Exists(dataFolderPath))
			{
				Directory.CreateDirectory(dataFolderPath);
			}

			return dataFolderPath;
		}

		/// <summary>
		/// Holt alle bereits gespeicherten Nodes des spezifizierten Services (serviceUrl) aus der Datei filePath.
		/// </summary>
		/// <param name="serviceUrl">Nur Descendants von der spezifizierten serviceUrl</param>
		public static IEnumerable<XElement> GetXmlServiceDescendants(string filePath, string serviceUrl)
		{
			// A missing file gives an empty sequence. Only the first service with a matching url
			// counts, and Descendants returns all nested levels, not just direct children.
			if (File.Exists(filePath))
			{
				var xElement = XElement.Load(filePath);
				if (xElement != null)
				{
					foreach (XElement service in xElement.Descendants("service"))
					{
						var xAttribute = service.Attribute("url");
						if (xAttribute != null && xAttribute.Value == serviceUrl)
						{
							return service.Descendants();
						}
					}
				}
			}

			return Enumerable.Empty<XElement>();
		}

		/// <summary>
		/// Speichert Settings, welche für andere Services (andereUrl) als der spezifizierten serviceUrl gespeichert wurden, wieder.
		/// </summary>
		public static void KeepOtherXmlServices(string filePath, string serviceUrlToExclude, XElement xElement)
		{
			// Services whose url differs are appended to xElement. Ones without a url attribute
			// are dropped, and a missing file adds nothing.
			if (File.Exists(filePath))
			{
				var xElementExisting = XElement.Load(filePath);
				if (xElementExisting != null)
				{
					foreach (XElement service in xElementExisting.Descendants("service"))
					{
						var xAttribute = service.Attribute("url");
						if (xAttribute != null && xAttribute.Value != serviceUrlToExclude)
						{
							xElement.Add(service);
						}
					}
				}
			}
		}
	}
}
