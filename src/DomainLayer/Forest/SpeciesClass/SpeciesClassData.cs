using System.ComponentModel;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;

namespace Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass
{
	/// <summary>
	/// Stand values per species class.
	/// </summary>
	[TreatmentUnitResult("Species classes")]
	public class SpeciesClassData
	{
		/// <summary>
		/// One value per group of the species class table.
		/// </summary>
		[XmlAttribute, Description("Standing volume over bark per species class"), Unit("m3sk/ha"), NumberOfDecimals(1)]
		public double[] Volume { get; set; }
	}
}
