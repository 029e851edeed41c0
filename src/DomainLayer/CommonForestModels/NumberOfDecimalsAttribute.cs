using System;

namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// How many decimals a value is shown with.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class NumberOfDecimalsAttribute : Attribute
	{
		public NumberOfDecimalsAttribute(int numberOfDecimals)
		{
			NumberOfDecimals = numberOfDecimals;
		}

		public int NumberOfDecimals { get; private set; }
	}
}
