namespace Teldevex.Galrivik.BaseLayer.Services
{
	/// <summary>
	/// A service with work to do when the services are deactivated.
	/// </summary>
	public interface IDeactivatable
	{
		void Deactivate();
	}
}
