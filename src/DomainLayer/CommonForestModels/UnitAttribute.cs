using System;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// The unit of a value, e.g. "m3sk/ha".
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class UnitAttribute : Attribute
	{
		public UnitAttribute(string description)
		{
			Description = description;
		}

		public string Description { get; private set; }
	}
}
