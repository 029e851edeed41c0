/*
 * Holds the stand's economic value as one treatment unit result, an XML attribute carrying its
 * display name, description, unit and decimals.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;

namespace Teldevex.Galrivik.DomainLayer.ValueModel
{
	/// <summary>
	/// Economic value of the stand.
	/// </summary>
	[TreatmentUnitResult("Value")]
	public class ValueData
	{
		[XmlAttribute, DisplayName("Terminal value"), Description("Value of the stand at the end of the planning horizon"), Unit("SEK/ha"), NumberOfDecimals(0)]
		public double TerminalValue { get; set; }
	}
}
