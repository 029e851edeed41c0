namespace Teldevex.Galrivik.DomainLayer.ProjectHandling
{
	/// <summary>
	/// A table of settings held by a project's control category.
	/// </summary>
	public abstract class ControlTable
	{
	}
}
