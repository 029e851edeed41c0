namespace Teldevex.Galrivik.DomainLayer.ProjectHandling
{
	/// <summary>
	/// Checks on what a project holds.
	/// </summary>
	public static class ProjectStatusHandler
	{
		public static bool ProjectHasTreatmentUnit(Project project)
		{
			return project != null && project.TreatmentUnits.Count > 0;
		}
	}
}
