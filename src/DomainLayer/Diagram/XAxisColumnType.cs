namespace Teldevex.Galrivik.DomainLayer.Diagram
{
	/// <summary>
	/// What a diagram's x axis runs over: the periods, or the age or diameter classes of the trees.
	/// </summary>
	public enum XAxisColumnType
	{
		Period,
		Age,
		DiameterClass
	}
}
