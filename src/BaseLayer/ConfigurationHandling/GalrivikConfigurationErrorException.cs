using System;

namespace Teldevex.Galrivik.BaseLayer.ConfigurationHandling
{
	/// <summary>
	/// Thrown when a setting or definition cannot be used as configured.
	/// </summary>
	public class GalrivikConfigurationErrorException : Exception
	{
		public GalrivikConfigurationErrorException(string message)
			: base(message)
		{
		}
	}
}
