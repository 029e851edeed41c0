using System.Collections.Generic;
using System.Linq;
using Teldevex.Galrivik.BaseLayer.EnvironmentHandling;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.ResultHandling;

namespace Teldevex.Galrivik.BaseLayer.Services
{
	/// <summary>
	/// Holds the program's services and starts and stops them.
	/// </summary>
	public class ServiceManager
	{
		private static readonly ServiceManager _instance = new ServiceManager();
		private readonly List<object> _services = new List<object>();

		public static ServiceManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Registers the standard services: project, environment, forest and result.
		/// </summary>
		public void LoadServices()
		{
			AddService(new ProjectService());
			AddService(new EnvironmentService());
			AddService(new ForestService());
			AddService(new ResultService());
		}

		public void AddService(object service)
		{
			_services.Add(service);
		}

		/// <summary>
		/// The registered service that is a T; the latest registered wins.
		/// </summary>
		public T GetService<T>()
		{
			return _services.OfType<T>().LastOrDefault();
		}

		public void ActivateServices()
		{
			foreach (IActivatable service in _services.OfType<IActivatable>())
				service.Activate();
		}

		public void DeactivateServices()
		{
			foreach (IDeactivatable service in _services.OfType<IDeactivatable>())
				service.Deactivate();
		}
	}
}
