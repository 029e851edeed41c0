using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// The user's name for one stand register column.
	/// </summary>
	public class ColumnAlias
	{
		[XmlAttribute]
		public string Column { get; set; }

		[XmlAttribute]
		public string Name { get; set; }
	}
}
