namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// The forest data service.
	/// </summary>
	public interface IForestService
	{
		/// <summary>
		/// Whether new projects get forest data.
		/// </summary>
		bool IncludeInNewProjects { get; set; }
	}
}
