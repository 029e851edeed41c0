namespace Teldevex.Galrivik.DomainLayer.ResultHandling
{
	/// <summary>
	/// The result data service.
	/// </summary>
	public interface IResultService
	{
		/// <summary>
		/// Whether new projects get result data.
		/// </summary>
		bool IncludeInNewProjects { get; set; }
	}
}
