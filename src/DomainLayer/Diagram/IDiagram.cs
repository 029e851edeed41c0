using System.Collections.Generic;

namespace Teldevex.Galrivik.DomainLayer.Diagram
{
	/// <summary>
	/// A diagram stored in a project.
	/// </summary>
	public interface IDiagram
	{
		string Name { get; }

		string Header { get; }

		ChartType ChartType { get; }

		XAxisColumnType XAxisType { get; }

		int Classes { get; }

		int ClassWidth { get; }

		string XAxisLabel { get; }

		string YAxisLabel { get; }

		List<Column> YAxisColumns { get; }

		List<Column> XAxisColumns { get; }

		/// <summary>
		/// True for diagrams over age or diameter classes.
		/// </summary>
		bool SupportsClasses();
	}
}
