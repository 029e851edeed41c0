namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// Tree species, numbered from 0; the number indexes per-species tables.
	/// </summary>
	public enum SpeciesGroupCode
	{
		Pine,
		Spruce,
		Birch,
		Broadleaf
	}
}
