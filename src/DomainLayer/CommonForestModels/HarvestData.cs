using System.ComponentModel;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// One treatment carried out in a period; a period can hold several.
	/// </summary>
	[TreatmentUnitResult("Harvest", MultipleResultRows = true, TreatmentResult = true)]
	public class HarvestData
	{
		[XmlAttribute, DisplayName("Treatment")]
		public string Name { get; set; }

		[XmlAttribute, DisplayName("Harvested volume"), Description("Volume removed by the treatment"), Unit("m3sk/ha"), NumberOfDecimals(1)]
		public double HarvestedVolume { get; set; }
	}
}
