using System;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// Ties a stand object value to a stand register column, which the user may name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class StandRegisterColumnAliasAttribute : Attribute
	{
		public StandRegisterColumnAliasAttribute(string column)
		{
			Column = column;
		}

		public string Column { get; private set; }
	}
}
