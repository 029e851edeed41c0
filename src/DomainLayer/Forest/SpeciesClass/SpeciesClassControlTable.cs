using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;

namespace Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass
{
	/// <summary>
	/// Groups the species into species classes, each with a name and a colour. By default the
	/// conifers form one class and the broadleaves another.
	/// </summary>
	public class SpeciesClassControlTable : ControlTable
	{
		[XmlElement("Name")]
		public string[] Names { get; set; } = { "Conifers", "Broadleaves" };

		/// <summary>
		/// The class of each species, indexed by <see cref="SpeciesGroupCode"/>.
		/// </summary>
		[XmlAttribute]
		public int[] Groups { get; set; } = { 0, 0, 1, 1 };

		[XmlAttribute]
		public string[] ColorNames { get; set; } = { "DarkGreen", "Orange" };

		[XmlIgnore]
		public int NumGroups
		{
			get { return Names.Length; }
		}

		[XmlIgnore]
		public Color[] Colors
		{
			get { return ColorNames.Select(Color.FromName).ToArray(); }
		}
	}
}
