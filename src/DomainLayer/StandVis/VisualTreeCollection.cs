using System.Collections.Generic;
using Teldevex.Galrivik.DomainLayer.Forest;

namespace Teldevex.Galrivik.DomainLayer.StandVis
{
	/// <summary>
	/// The visual trees of a forest, by the sample tree they stand for.
	/// </summary>
	public class VisualTreeCollection
	{
		private readonly Dictionary<Tree, List<VisualTree>> _representations = new Dictionary<Tree, List<VisualTree>>();

		internal void Add(Tree tree, VisualTree visualTree)
		{
			List<VisualTree> list;
			if (!_representations.TryGetValue(tree, out list))
				_representations.Add(tree, list = new List<VisualTree>());
			list.Add(visualTree);
		}

		/// <summary>
		/// The visual trees that stand for a sample tree; empty when it has none.
		/// </summary>
		public List<VisualTree> getVisualTreeRepresentations(Tree tree)
		{
			List<VisualTree> list;
			return _representations.TryGetValue(tree, out list) ? list : new List<VisualTree>();
		}
	}
}
