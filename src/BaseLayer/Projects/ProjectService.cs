using System;
using Teldevex.Galrivik.BaseLayer.Services;

namespace Teldevex.Galrivik.BaseLayer.Projects
{
	/// <summary>
	/// Keeps the active project and tells when it changes; closes it when the services stop.
	/// </summary>
	public class ProjectService : IProjectService, IDeactivatable
	{
		private IProject _activeProject;

		public event EventHandler ActiveProjectChanged;

		public IProject ActiveProject
		{
			get { return _activeProject; }
			set
			{
				_activeProject = value;
				if (ActiveProjectChanged != null)
					ActiveProjectChanged(this, EventArgs.Empty);
			}
		}

		public void Deactivate()
		{
			ActiveProject = null;
		}
	}
}
