namespace Teldevex.Galrivik.BaseLayer.Services
{
	/// <summary>
	/// A service with work to do when the services are activated.
	/// </summary>
	public interface IActivatable
	{
		void Activate();
	}
}
