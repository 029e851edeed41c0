using Teldevex.Galrivik.BaseLayer.Geometry2d;

namespace Teldevex.Galrivik.DomainLayer.StandVis
{
	/// <summary>
	/// One drawn stem of a sample tree.
	/// </summary>
	public class VisualTree
	{
		public VisualTree(Circle stem)
		{
			Stem = stem;
		}

		/// <summary>
		/// The stem's place in the forest, metres.
		/// </summary>
		public Circle Stem { get; private set; }
	}
}
