using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;
using Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass;

namespace Teldevex.Galrivik.DomainLayer.ProjectHandling
{
	/// <summary>
	/// A set of control tables of one kind in a project.
	/// </summary>
	public class ControlCategory
	{
		[XmlAttribute]
		public ControlCategoryType Type { get; set; }

		[XmlElement("SpeciesClassControlTable", typeof(SpeciesClassControlTable))]
		public List<ControlTable> ControlTables { get; set; } = new List<ControlTable>();

		[XmlIgnore]
		internal Project Project { get; set; }

		/// <summary>
		/// The project's category of that type; a new default one is added when it has none.
		/// Without a project, a default category that belongs to none.
		/// </summary>
		public static ControlCategory GetDefault(Project project, ControlCategoryType type)
		{
			ControlCategory category = project == null ? null : project.ControlCategories.FirstOrDefault(c => c.Type == type);
			if (category == null)
			{
				category = new ControlCategory { Type = type, Project = project };
				if (project != null)
				{
					project.ControlCategories.Add(category);
					project.OnPropertyChanged(category, "ControlCategories");
				}
			}
			return category;
		}

		/// <summary>
		/// The table of that type; a default one is added when the type is registered and the
		/// category has none. Null for an unregistered type it lacks.
		/// </summary>
		public ControlTable GetControlTable(Type type)
		{
			ControlTable table = ControlTables.FirstOrDefault(t => t.GetType() == type);
			if (table == null && ControlTableManager.IsRegistered(type))
			{
				table = (ControlTable)Activator.CreateInstance(type);
				ControlTables.Add(table);
				if (Project != null)
					Project.OnPropertyChanged(this, "ControlTables");
			}
			return table;
		}
	}
}
