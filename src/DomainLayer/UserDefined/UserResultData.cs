using System.Reflection;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;

namespace Teldevex.Galrivik.DomainLayer.UserDefined
{
	/// <summary>
	/// Results the user defines; the project's <see cref="UserResultDefinition"/> names them.
	/// </summary>
	[TreatmentUnitResult("User results")]
	public class UserResultData
	{
		[XmlAttribute]
		public double UserResult1 { get; set; }

		[XmlAttribute]
		public double UserResult2 { get; set; }

		[XmlAttribute]
		public double UserResult3 { get; set; }

		/// <summary>
		/// The number of a user result property, from 1.
		/// </summary>
		public static int PropertyIndex(PropertyInfo property)
		{
			return int.Parse(property.Name.Substring("UserResult".Length));
		}
	}
}
