namespace Teldevex.Galrivik.BaseLayer.CommandHandling
{
	/// <summary>
	/// An action the user starts, run through the <see cref="CommandManager"/>.
	/// </summary>
	public interface ICommand
	{
		void Do();
	}
}
