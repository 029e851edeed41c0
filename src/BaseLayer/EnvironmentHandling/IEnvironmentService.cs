using Teldevex.Galrivik.BaseLayer.CommandHandling;

namespace Teldevex.Galrivik.BaseLayer.EnvironmentHandling
{
	/// <summary>
	/// The program's environment: where commands are run.
	/// </summary>
	public interface IEnvironmentService
	{
		CommandManager CommandManager { get; }
	}
}
