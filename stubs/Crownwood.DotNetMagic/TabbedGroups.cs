// Stand-in for the docking/tab library, which no package registry serves here; holds only what the program calls.
namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>Tabbed page host; here a plain TabControl.</summary>
	public class TabbedGroups : System.Windows.Forms.TabControl
	{
	}
}
