namespace Teldevex.Galrivik.BaseLayer.Projects
{
	/// <summary>
	/// A project the user works on.
	/// </summary>
	public interface IProject
	{
		string FileName { get; }
	}
}
