/*
 * Site values of a treatment unit, saved as XML attributes with display units and decimals.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// The site of a treatment unit.
	/// </summary>
	public class SiteData
	{
		[XmlAttribute, DisplayName("Site index"), Description("Dominant height at 100 years"), Unit("m"), NumberOfDecimals(0)]
		public double SiteIndex { get; set; }

		/// <summary>
		/// With no DisplayName attribute, diagram columns show the property name Altitude.
		/// </summary>
		[XmlAttribute, Description("Height above sea level"), Unit("m"), NumberOfDecimals(0)]
		public double Altitude { get; set; }
	}
}
