using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;

namespace Teldevex.Galrivik.DomainLayer.Diagram
{
	/// <summary>
	/// A diagram column: a property of a result data class, optionally for one species, at
	/// a result type. Stored by class and property name.
	/// </summary>
	public class Column
	{
		private PropertyInfo _property;

		public Column()
		{
		}

		public Column(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
		{
			_property = property;
			ClassName = property.DeclaringType.Name;
			PropertyName = property.Name;
			Species = species;
			TreatmentUnitResultType = treatmentUnitResultType;
		}

		/// <summary>
		/// The same column at another result type.
		/// </summary>
		public Column(Column column, TreatmentUnitResultType treatmentUnitResultType)
			: this(column.Property, column.Species, treatmentUnitResultType)
		{
			UseUserDefinedSpeciesGroups = column.UseUserDefinedSpeciesGroups;
		}

		[XmlAttribute("Class")]
		public string ClassName { get; set; }

		[XmlAttribute("Property")]
		public string PropertyName { get; set; }

		[XmlAttribute("ResultType")]
		public TreatmentUnitResultType TreatmentUnitResultType { get; set; }

		/// <summary>
		/// Sums the species per group of the species class table, one series per group.
		/// </summary>
		[XmlAttribute]
		public bool UseUserDefinedSpeciesGroups { get; set; }

		[XmlIgnore]
		public SpeciesGroupCode? Species { get; set; }

		/// <summary>
		/// The file's form of <see cref="Species"/>; absent for no species.
		/// </summary>
		[XmlAttribute("Species")]
		public string SpeciesName
		{
			get { return Species.HasValue ? Species.Value.ToString() : null; }
			set { Species = value == null ? (SpeciesGroupCode?)null : (SpeciesGroupCode)Enum.Parse(typeof(SpeciesGroupCode), value); }
		}

		[XmlIgnore]
		public PropertyInfo Property
		{
			get
			{
				if (_property == null)
				{
					Type type = Array.Find(typeof(Column).Assembly.GetTypes(), t => t.Name == ClassName);
					_property = type == null ? null : type.GetProperty(PropertyName);
				}
				return _property;
			}
		}

		/// <summary>
		/// The property's display name with the result type (Before or After) and the species.
		/// </summary>
		[XmlIgnore]
		public string FriendlyName
		{
			get
			{
				bool beforeOrAfter = TreatmentUnitResultType == TreatmentUnitResultType.Before || TreatmentUnitResultType == TreatmentUnitResultType.After;
				return DisplayName + (beforeOrAfter ? " " + TreatmentUnitResultType : "") + SpeciesSuffix;
			}
		}

		[XmlIgnore]
		public string FriendlyNameWithoutResultType
		{
			get { return DisplayName + SpeciesSuffix; }
		}

		private string DisplayName
		{
			get
			{
				DisplayNameAttribute attribute = (DisplayNameAttribute)Attribute.GetCustomAttribute(Property, typeof(DisplayNameAttribute));
				return attribute == null ? Property.Name : attribute.DisplayName;
			}
		}

		private string SpeciesSuffix
		{
			get { return Species.HasValue ? " " + Species.Value : ""; }
		}
	}
}
