using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// One period's result data objects: the stand before and after the period's treatment, and
	/// the treatment itself. The project file names each object by its class.
	/// </summary>
	public class Result
	{
		public List<object> BeforeData { get; set; } = new List<object>();

		public List<object> AfterData { get; set; } = new List<object>();

		public List<object> TreatmentData { get; set; } = new List<object>();

		[XmlIgnore]
		public TreatmentUnit TreatmentUnit { get; set; }

		public object[] Before(Type type)
		{
			return OfType(BeforeData, type);
		}

		public object[] After(Type type)
		{
			return OfType(AfterData, type);
		}

		public object[] Treatment(Type type)
		{
			return OfType(TreatmentData, type);
		}

		public bool ContainsBefore(Type type)
		{
			return Before(type).Length > 0;
		}

		public bool ContainsAfter(Type type)
		{
			return After(type).Length > 0;
		}

		public bool ContainsTreatment(Type type)
		{
			return Treatment(type).Length > 0;
		}

		/// <summary>
		/// A copy holding only data of the given types, belonging to the given unit.
		/// </summary>
		internal Result Copy(Type[] types, TreatmentUnit treatmentUnit)
		{
			Func<object, bool> expected = o => o != null && types.Contains(o.GetType());
			return new Result
			{
				BeforeData = BeforeData.Where(expected).ToList(),
				AfterData = AfterData.Where(expected).ToList(),
				TreatmentData = TreatmentData.Where(expected).ToList(),
				TreatmentUnit = treatmentUnit
			};
		}

		private static object[] OfType(List<object> data, Type type)
		{
			return data.Where(o => o != null && o.GetType() == type).ToArray();
		}
	}
}
