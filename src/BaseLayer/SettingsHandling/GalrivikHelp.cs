using System.IO;
using System.Windows.Forms;
using Teldevex.Galrivik.ApplicationLayer.StandVis.Properties;

namespace Teldevex.Galrivik.BaseLayer.SettingsHandling
{
	/// <summary>
	/// Opens the program's help file, which lies beside the program.
	/// </summary>
	public static class GalrivikHelp
	{
		public static void ShowHelp(Control parent, string topic)
		{
			string helpFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Resources.HelpFile);
			Help.ShowHelp(parent, helpFile, HelpNavigator.Topic, topic);
		}
	}
}
