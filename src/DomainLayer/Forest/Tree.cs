using System;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// A sample tree of a plot, with its values now and one value per period.
	/// </summary>
	public class Tree
	{
		[XmlAttribute]
		public Guid TreeGuid { get; set; }

		[XmlAttribute]
		public SpeciesGroupCode SpeciesGroup { get; set; }

		/// <summary>Diameter at breast height, cm.</summary>
		[XmlAttribute]
		public double Diameter { get; set; }

		/// <summary>Height, dm.</summary>
		[XmlAttribute]
		public double Height { get; set; }

		/// <summary>Age at breast height, years.</summary>
		[XmlAttribute]
		public double AgeBH { get; set; }

		/// <summary>Volume over bark, dm3.</summary>
		[XmlAttribute]
		public double Volume { get; set; }

		/// <summary>Stems this tree stands for on the plot.</summary>
		[XmlAttribute]
		public double Stems { get; set; }

		[XmlAttribute]
		public TreeCategory TreeCategory { get; set; }

		[XmlAttribute]
		public double[] DiameterArray { get; set; }

		[XmlAttribute]
		public double[] AgeArray { get; set; }

		[XmlAttribute]
		public double[] VolumeArray { get; set; }

		[XmlAttribute]
		public double[] StemsArray { get; set; }

		[XmlAttribute]
		public TreeCategory[] TreeCategoryArray { get; set; }
	}
}
