using System;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// One value per species.
	/// </summary>
	public class SpeciesCollection
	{
		public SpeciesCollection()
		{
			Values = new double[Enum.GetValues(typeof(SpeciesGroupCode)).Length];
		}

		/// <summary>
		/// The values in species order.
		/// </summary>
		[XmlAttribute]
		public double[] Values { get; set; }

		public double this[SpeciesGroupCode species]
		{
			get { return Values[(int)species]; }
			set { Values[(int)species] = value; }
		}
	}
}
