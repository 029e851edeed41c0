namespace Teldevex.Galrivik.DomainLayer.Forest
{
	/// <summary>
	/// State of a tree in a period; the living categories come before <see cref="Cut"/>.
	/// </summary>
	public enum TreeCategory
	{
		Living = 0,
		Cut = 32
	}
}
