/*
 * Makes a new CommandManager on Activate and drops it on Deactivate, so CommandManager is null
 * outside an activated period.
 */
using Teldevex.Galrivik.BaseLayer.CommandHandling;
using Teldevex.Galrivik.BaseLayer.Services;

namespace Teldevex.Galrivik.BaseLayer.EnvironmentHandling
{
	/// <summary>
	/// Runs commands while the services are active.
	/// </summary>
	public class EnvironmentService : IEnvironmentService, IActivatable, IDeactivatable
	{
		public CommandManager CommandManager { get; private set; }

		public void Activate()
		{
			CommandManager = new CommandManager();
		}

		public void Deactivate()
		{
			CommandManager = null;
		}
	}
}
