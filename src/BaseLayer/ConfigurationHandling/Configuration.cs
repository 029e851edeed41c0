/*
 * Keeps the user's settings as named stores, read lazily from one XML file and written back whole.
 * The first GetStore call runs Load, and Load itself fills the dictionary through GetStore, so
 * each Store element's items land in a store made on demand. Save writes Configuration/Store/Item
 * elements with Name, Key and Value attributes, creating the folder first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Teldevex.Galrivik.BaseLayer.ConfigurationHandling
{
	/// <summary>
	/// The user's settings: named stores kept in one XML file in the user's application-data
	/// folder, read on first use and written by <see cref="Save"/>.
	/// </summary>
	public class Configuration
	{
		private static Configuration _instance;

		private readonly string _fileName;
		private Dictionary<string, ConfigurationStore> _stores;

		public static Configuration Instance
		{
			get
			{
				if (_instance == null)
					_instance = new Configuration(Path.Combine(
						Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Standwise", "Configuration.xml"));
				return _instance;
			}
		}

		public Configuration(string fileName)
		{
			_fileName = fileName;
		}

		public ConfigurationStore GetStore(string name)
		{
			if (_stores == null)
				Load();
			ConfigurationStore store;
			if (!_stores.TryGetValue(name, out store))
			{
				store = new ConfigurationStore(this);
				_stores.Add(name, store);
			}
			return store;
		}

		public void Save()
		{
			// Nothing was read or asked for yet, so the file is left as it is.
			if (_stores == null)
				return;
			XElement root = new XElement("Configuration",
				_stores.Select(s => new XElement("Store", new XAttribute("Name", s.Key),
					s.Value.Values.Select(v => new XElement("Item", new XAttribute("Key", v.Key), new XAttribute("Value", v.Value))))));
			Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
			root.Save(_fileName);
		}

		private void Load()
		{
			// The dictionary is set before reading so the GetStore calls below do not start Load
			// again.
			_stores = new Dictionary<string, ConfigurationStore>();
			if (!File.Exists(_fileName))
				return;
			foreach (XElement storeElement in XElement.Load(_fileName).Elements("Store"))
			{
				// A repeated store name merges into one store, and a repeated key keeps the later
				// value.
				ConfigurationStore store = GetStore((string)storeElement.Attribute("Name"));
				foreach (XElement item in storeElement.Elements("Item"))
					store.SetString((string)item.Attribute("Key"), (string)item.Attribute("Value"));
			}
		}
	}
}
