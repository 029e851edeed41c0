namespace Teldevex.Galrivik.BaseLayer.Services
{
	/// <summary>
	/// Short access to a registered service.
	/// </summary>
	public static class Service<T>
	{
		public static T Get()
		{
			return ServiceManager.Instance.GetService<T>();
		}
	}
}
