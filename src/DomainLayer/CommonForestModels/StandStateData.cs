/*
 * Stand state at a point of a period, marked as the treatment unit result "Stand"; volume and
 * stems are kept per species.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.Forest;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// The state of the stand at a point of a period.
	/// </summary>
	[TreatmentUnitResult("Stand")]
	public class StandStateData
	{
		/// <summary>
		/// The species collections carry no XmlAttribute, so they are written as child elements.
		/// </summary>
		[Description("Standing volume over bark"), Unit("m3sk/ha"), NumberOfDecimals(1)]
		public SpeciesCollection Volume { get; set; }

		[DisplayName("Stems"), Description("Number of stems"), Unit("st/ha"), NumberOfDecimals(0)]
		public SpeciesCollection NoOfStems { get; set; }

		[XmlAttribute, DisplayName("Basal area"), Unit("m2/ha"), NumberOfDecimals(2)]
		public double BasalArea { get; set; }

		/// <summary>
		/// Nullable, so a mean height that is absent differs from zero.
		/// </summary>
		[DisplayName("Mean height"), Description("Basal area weighted mean height"), Unit("m"), NumberOfDecimals(1)]
		public double? MeanHeight { get; set; }
	}
}
