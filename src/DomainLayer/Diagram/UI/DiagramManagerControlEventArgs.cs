using System;
using System.Collections.Generic;

namespace Teldevex.Galrivik.DomainLayer.Diagram.UI
{
	/// <summary>
	/// The diagrams chosen for viewing in a DiagramManagerControl.
	/// </summary>
	public class DiagramManagerControlEventArgs : EventArgs
	{
		private List<IDiagram> _selectedDiagrams;

		/// <summary>
		/// Creates the arguments for the given diagrams.
		/// </summary>
		public DiagramManagerControlEventArgs(List<IDiagram> selectedDiagrams)
		{
			_selectedDiagrams = selectedDiagrams;
		}

		/// <summary>
		/// The checked diagrams, in list order.
		/// </summary>
		public List<IDiagram> SelectedDiagrams
		{
			get { return _selectedDiagrams; }
		}
	}
}
