/*
 * A diagram as stored in the project file: its settings become XML attributes and its axis columns
 * repeated YAxisColumn and XAxisColumn elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.Diagram
{
	/// <summary>
	/// A diagram as the project file defines it.
	/// </summary>
	public class DiagramDefinition : IDiagram
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Header { get; set; }

		[XmlAttribute]
		public ChartType ChartType { get; set; }

		[XmlAttribute]
		public XAxisColumnType XAxisType { get; set; }

		[XmlAttribute]
		public int Classes { get; set; }

		[XmlAttribute]
		public int ClassWidth { get; set; }

		[XmlAttribute]
		public string XAxisLabel { get; set; }

		[XmlAttribute]
		public string YAxisLabel { get; set; }

		/// <summary>
		/// Starts empty rather than null, so a definition without Y columns still gives a list.
		/// </summary>
		[XmlElement("YAxisColumn")]
		public List<Column> YAxisColumns { get; set; } = new List<Column>();

		[XmlElement("XAxisColumn")]
		public List<Column> XAxisColumns { get; set; } = new List<Column>();

		public bool SupportsClasses()
		{
			// Only age and diameter-class x axes count as supporting classes.
			return XAxisType == XAxisColumnType.Age || XAxisType == XAxisColumnType.DiameterClass;
		}
	}
}
