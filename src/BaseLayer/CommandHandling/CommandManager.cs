namespace Teldevex.Galrivik.BaseLayer.CommandHandling
{
	/// <summary>
	/// Runs commands.
	/// </summary>
	public class CommandManager
	{
		public void ExecuteCommand(ICommand command)
		{
			command.Do();
		}
	}
}
