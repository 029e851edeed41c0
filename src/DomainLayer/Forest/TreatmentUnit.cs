using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;

namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// A stand that is simulated as one: its site, plots and trees, and a stored result for each
	/// period from 0 to the current period.
	/// </summary>
	public class TreatmentUnit
	{
		[XmlAttribute]
		public string Description { get; set; }

		[XmlAttribute]
		public Guid OriginalTreatmentUnitGuid { get; set; }

		[XmlAttribute]
		public int CurrentPeriod { get; set; }

		[XmlAttribute]
		public int PlanningHorizon { get; set; }

		public SiteData SiteData { get; set; }

		public StandObjectData StandObjectData { get; set; }

		public StandRegisterColumnAlias StandRegisterColumnAlias { get; set; } = new StandRegisterColumnAlias();

		[XmlElement("PredictionUnit")]
		public List<PredictionUnit> PredictionUnits { get; set; } = new List<PredictionUnit>();

		[XmlElement("Result")]
		public List<Result> Results { get; set; } = new List<Result>();

		/// <summary>
		/// Copies of the results of periods 0 to the current period, holding only data of the
		/// expected types.
		/// </summary>
		public List<Result> CopyResults(Type[] expectedTypes)
		{
			return Results.Take(CurrentPeriod + 1).Select(r => r.Copy(expectedTypes, this)).ToList();
		}
	}
}
