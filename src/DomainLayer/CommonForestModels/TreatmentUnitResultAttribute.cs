using System;
using System.Linq;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// Marks a class whose objects a treatment unit stores as period results.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TreatmentUnitResultAttribute : Attribute
	{
		public TreatmentUnitResultAttribute(string description)
		{
			Description = description;
		}

		public string Description { get; private set; }

		/// <summary>
		/// A period can hold several objects of the class, e.g. one per treatment.
		/// </summary>
		public bool MultipleResultRows { get; set; }

		/// <summary>
		/// The objects describe a treatment rather than the stand before or after it.
		/// </summary>
		public bool TreatmentResult { get; set; }

		/// <summary>
		/// Every class of this program that carries the attribute, ordered by name.
		/// </summary>
		public static Type[] MarkedTypes()
		{
			return typeof(TreatmentUnitResultAttribute).Assembly.GetTypes()
				.Where(t => t.IsDefined(typeof(TreatmentUnitResultAttribute), false))
				.OrderBy(t => t.Name).ToArray();
		}
	}
}
