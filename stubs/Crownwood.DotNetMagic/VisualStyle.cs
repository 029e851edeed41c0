// Stand-in for the docking/tab library, which no package registry serves here; holds only what the program calls.
namespace Crownwood.DotNetMagic.Common
{
	/// <summary>Visual style of a window.</summary>
	public enum VisualStyle
	{
		IDE2005
	}
}
