using System.Windows.Forms;

using Crownwood.DotNetMagic.Common;

namespace Teldevex.Galrivik.BaseLayer.GalrivikForms
{
	/// <summary>
	/// Base form of the program's windows.
	/// </summary>
	public class GalrivikForm : Form
	{
		/// <summary>
		/// Visual style of the form; kept as set.
		/// </summary>
		public VisualStyle Style { get; set; }
	}
}
