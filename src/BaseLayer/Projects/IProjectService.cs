using System;

namespace Teldevex.Galrivik.BaseLayer.Projects
{
	/// <summary>
	/// Keeps the project that is open.
	/// </summary>
	public interface IProjectService
	{
		IProject ActiveProject { get; set; }

		event EventHandler ActiveProjectChanged;
	}
}
