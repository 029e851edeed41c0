namespace Teldevex.Galrivik.DomainLayer.ResultHandling
{
	/// <summary>
	/// The result data service.
	/// </summary>
	public class ResultService : IResultService
	{
		public bool IncludeInNewProjects { get; set; }
	}
}
