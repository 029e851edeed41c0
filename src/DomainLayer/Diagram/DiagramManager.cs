using System.Collections.Generic;
using System.Linq;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;

namespace Teldevex.Galrivik.DomainLayer.Diagram
{
	/// <summary>
	/// The service that gives the diagrams of a project.
	/// </summary>
	public class DiagramManager
	{
		public virtual string Name
		{
			get { return "Diagram manager"; }
		}

		public List<IDiagram> GetDiagrams(Project project)
		{
			return project == null ? new List<IDiagram>() : project.Diagrams.Cast<IDiagram>().ToList();
		}
	}
}
