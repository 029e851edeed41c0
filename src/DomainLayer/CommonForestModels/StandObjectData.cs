using System.ComponentModel;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// Values of the stand register's free columns for a treatment unit.
	/// </summary>
	public class StandObjectData
	{
		[XmlAttribute, DisplayName("Column 1"), StandRegisterColumnAlias("UserColumn1")]
		public string UserColumn1 { get; set; }

		[XmlAttribute, DisplayName("Column 2"), StandRegisterColumnAlias("UserColumn2"), NumberOfDecimals(1)]
		public double UserColumn2 { get; set; }
	}
}
