using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Diagram;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.UserDefined;

namespace Teldevex.Galrivik.DomainLayer.ProjectHandling
{
	/// <summary>
	/// A project as read from its file: treatment units, diagrams, control categories and
	/// project items such as the user result definition.
	/// </summary>
	[XmlRoot("Project")]
	public class Project : IProject
	{
		private static XmlSerializer _serializer;

		[XmlIgnore]
		public string FileName { get; set; }

		[XmlElement("TreatmentUnit")]
		public List<TreatmentUnit> TreatmentUnits { get; set; } = new List<TreatmentUnit>();

		[XmlElement("Diagram")]
		public List<DiagramDefinition> Diagrams { get; set; } = new List<DiagramDefinition>();

		[XmlElement("ControlCategory")]
		public List<ControlCategory> ControlCategories { get; set; } = new List<ControlCategory>();

		[XmlElement("UserResultDefinition", typeof(UserResultDefinition))]
		public List<object> Items { get; set; } = new List<object>();

		/// <summary>
		/// Raised when the project changes; the sender is the part that changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public T GetItem<T>()
		{
			return Items.OfType<T>().FirstOrDefault();
		}

		internal void OnPropertyChanged(object sender, string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Reads a project file.
		/// </summary>
		public static Project Load(string fileName)
		{
			Project project;
			using (FileStream stream = File.OpenRead(fileName))
				project = (Project)Serializer.Deserialize(stream);
			project.FileName = fileName;
			foreach (ControlCategory category in project.ControlCategories)
				category.Project = project;
			foreach (TreatmentUnit unit in project.TreatmentUnits)
				foreach (Result result in unit.Results)
					result.TreatmentUnit = unit;
			return project;
		}

		/// <summary>
		/// Result data objects are written as elements named after their class, one per result
		/// data class of the program.
		/// </summary>
		private static XmlSerializer Serializer
		{
			get
			{
				if (_serializer == null)
				{
					XmlAttributeOverrides overrides = new XmlAttributeOverrides();
					foreach (string part in new[] { "Before", "After", "Treatment" })
					{
						XmlAttributes attributes = new XmlAttributes { XmlArray = new XmlArrayAttribute(part) };
						foreach (Type type in TreatmentUnitResultAttribute.MarkedTypes())
							attributes.XmlArrayItems.Add(new XmlArrayItemAttribute(type));
						overrides.Add(typeof(Result), part + "Data", attributes);
					}
					_serializer = new XmlSerializer(typeof(Project), overrides);
				}
				return _serializer;
			}
		}
	}
}
