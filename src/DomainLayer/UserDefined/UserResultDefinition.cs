using System.Collections.Generic;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.UserDefined
{
	/// <summary>
	/// A project item naming the user results, in the order of their numbers.
	/// </summary>
	public class UserResultDefinition
	{
		[XmlElement("Result")]
		public List<UserResultDescription> Results { get; set; } = new List<UserResultDescription>();

		/// <summary>
		/// The description of user result index + 1; an empty one when the project names fewer.
		/// </summary>
		public UserResultDescription this[int index]
		{
			get { return index < Results.Count ? Results[index] : new UserResultDescription(); }
		}
	}
}
