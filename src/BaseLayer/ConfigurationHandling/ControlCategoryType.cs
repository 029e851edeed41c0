namespace Teldevex.Galrivik.BaseLayer.ConfigurationHandling
{
	/// <summary>
	/// Kinds of control categories a project holds.
	/// </summary>
	public enum ControlCategoryType
	{
		Standard,
		Standwise
	}
}
