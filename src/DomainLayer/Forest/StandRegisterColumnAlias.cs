using System.Collections.Generic;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;

namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// The user's names for the stand register columns.
	/// </summary>
	public class StandRegisterColumnAlias
	{
		[XmlElement("Alias")]
		public List<ColumnAlias> Aliases { get; set; } = new List<ColumnAlias>();

		/// <summary>
		/// The name given to the attribute's column; empty for a null attribute or no name.
		/// </summary>
		public string GetAlias(StandRegisterColumnAliasAttribute attribute)
		{
			if (attribute != null)
				foreach (ColumnAlias alias in Aliases)
					if (alias.Column == attribute.Column)
						return alias.Name ?? "";
			return "";
		}
	}
}
