using System;

namespace Teldevex.Galrivik.BaseLayer.Reflection
{
	/// <summary>
	/// Helpers for generic types.
	/// </summary>
	public static class HGeneric
	{
		/// <summary>
		/// The underlying type of a Nullable, e.g. double for double?; any other type as it is.
		/// </summary>
		public static Type ConvertNullableToUnderlyingType(Type type)
		{
			return Nullable.GetUnderlyingType(type) ?? type;
		}
	}
}
