using System.Windows.Forms;

namespace Teldevex.Galrivik.BaseLayer.UICommands
{
	/// <summary>
	/// Supplies the control a new tab page is to hold.
	/// </summary>
	public delegate Control GetControl();
}
