namespace Teldevex.Galrivik.DomainLayer.CommonForestModels
{
	/// <summary>
	/// When in a period a result applies: before or after its treatment, or the treatment itself.
	/// </summary>
	public enum TreatmentUnitResultType
	{
		Before,
		After,
		Treatment,
		UsersChoise
	}
}
