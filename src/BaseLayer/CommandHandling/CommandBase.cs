namespace Teldevex.Galrivik.BaseLayer.CommandHandling
{
	/// <summary>
	/// Base class of the program's commands.
	/// </summary>
	public abstract class CommandBase : ICommand
	{
		public abstract void Do();
	}
}
