using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.UserDefined
{
	/// <summary>
	/// The user's name for one user result.
	/// </summary>
	public class UserResultDescription
	{
		[XmlAttribute]
		public string Description { get; set; }
	}
}
