using System;
using System.Collections.Generic;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;

namespace Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling
{
	/// <summary>
	/// Holds the treatment unit that is shown and tells the views when it changes.
	/// </summary>
	public class TreatmentManager
	{
		private TreatmentUnit _treatmentUnit;

		public class TreatmentUnitEventArgs : EventArgs
		{
			public TreatmentUnitEventArgs(TreatmentUnit treatmentUnit, List<Result> results)
			{
				TreatmentUnit = treatmentUnit;
				Results = results;
			}

			public TreatmentUnit TreatmentUnit { get; private set; }

			public List<Result> Results { get; private set; }
		}

		public event EventHandler<TreatmentUnitEventArgs> TreatmentUnitChanged;

		/// <summary>
		/// Setting a unit raises <see cref="TreatmentUnitChanged"/> with copies of its results.
		/// </summary>
		public TreatmentUnit TreatmentUnit
		{
			get { return _treatmentUnit; }
			set
			{
				_treatmentUnit = value;
				if (value != null && TreatmentUnitChanged != null)
					TreatmentUnitChanged(this, new TreatmentUnitEventArgs(value, value.CopyResults(GetExpectedResultTypes())));
			}
		}

		/// <summary>
		/// The result data classes the views show.
		/// </summary>
		public Type[] GetExpectedResultTypes()
		{
			return TreatmentUnitResultAttribute.MarkedTypes();
		}
	}
}
