using System.Globalization;
using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;

namespace Teldevex.Galrivik.DomainLayer.Applications
{
	/// <summary>
	/// Start-up steps shared by the programs.
	/// </summary>
	public static class ProgramBase
	{
		/// <summary>
		/// Sets the UI culture to the configuration's "Culture" setting of the "Application"
		/// store, when one is set.
		/// </summary>
		public static void LoadCulture()
		{
			string culture = Configuration.Instance.GetStore("Application").GetString("Culture", "");
			if (culture.Length > 0)
				Localizer.ml_UseCulture(new CultureInfo(culture));
		}
	}
}
