using System.Windows.Forms;

namespace Teldevex.Galrivik.BaseLayer.GalrivikForms
{
	/// <summary>
	/// A control that offers menu items for its host's main menu.
	/// </summary>
	public interface IControlMenu
	{
		/// <summary>
		/// The items the host puts in its own menu.
		/// </summary>
		ToolStripItem[] GetMainMenuItems();
	}
}
