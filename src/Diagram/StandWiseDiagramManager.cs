using Teldevex.Galrivik.DomainLayer.Diagram;
using System.Windows.Forms;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram
{
	/// <summary>
	/// Diagram manager whose name is prefixed with the product name.
	/// </summary>
	public class StandWiseDiagramManager : DiagramManager
	{
		/// <summary>
		/// Name shown with the product name in front, e.g. "Standwise " plus the base name.
		/// </summary>
		public override string Name
		{
			get { return Application.ProductName + " " + base.Name; }
		}
	}
}
