using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// A sample plot of a treatment unit.
	/// </summary>
	public class PredictionUnit
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public Guid PredictionUnitGuid { get; set; }

		/// <summary>Productive plot area, m2.</summary>
		[XmlAttribute]
		public double ProductivePlotArea { get; set; }

		/// <summary>Weight of the plot within the unit.</summary>
		[XmlAttribute]
		public double Weight { get; set; }

		/// <summary>Stems per hectare that one stem on the plot stands for.</summary>
		[XmlAttribute]
		public double TreeExpansionFactor { get; set; }

		[XmlElement("Tree")]
		public List<Tree> Trees { get; set; } = new List<Tree>();

		public override string ToString()
		{
			return Name;
		}
	}
}
