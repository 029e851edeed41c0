namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// The forest data service.
	/// </summary>
	public class ForestService : IForestService
	{
		public bool IncludeInNewProjects { get; set; }
	}
}
