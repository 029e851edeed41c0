using System.Collections.Generic;
using System.Globalization;

namespace Teldevex.Galrivik.BaseLayer.ConfigurationHandling
{
	/// <summary>
	/// A named set of key/value settings kept in the <see cref="Configuration"/>.
	/// </summary>
	public class ConfigurationStore
	{
		private readonly Configuration _configuration;
		internal readonly SortedDictionary<string, string> Values = new SortedDictionary<string, string>();

		internal ConfigurationStore(Configuration configuration)
		{
			_configuration = configuration;
		}

		public string GetString(string key, string defaultValue)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public int GetInt32(string key, int defaultValue)
		{
			int value;
			return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public void SetInt32(string key, int value)
		{
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Saves the whole configuration this store belongs to.
		/// </summary>
		public void Save()
		{
			_configuration.Save();
		}
	}
}
