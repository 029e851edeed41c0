using System;
using System.Drawing;
using Teldevex.Galrivik.BaseLayer.Geometry2d;
using Teldevex.Galrivik.DomainLayer.Forest;

namespace Teldevex.Galrivik.DomainLayer.StandVis
{
	/// <summary>
	/// A treatment unit's trees laid out on one hectare: each sample tree gets as many visual
	/// trees as the stems per hectare it stands for, at random places inside the boundary. The
	/// places are drawn from a generator seeded by the unit, so a unit is always laid out alike.
	/// </summary>
	public class VisualForest
	{
		public VisualForest(TreatmentUnit treatmentUnit)
		{
			Size = new SizeF(100, 100);
			PolygonBoundary = new Polygon(new[] { new PointF(0, 0), new PointF(Size.Width, 0), new PointF(Size.Width, Size.Height), new PointF(0, Size.Height) });
			VisualTrees = new VisualTreeCollection();

			RectangleF box = PolygonBoundary.BoundingBox;
			Random random = new Random(treatmentUnit.OriginalTreatmentUnitGuid.GetHashCode());
			foreach (PredictionUnit plot in treatmentUnit.PredictionUnits)
				foreach (Tree tree in plot.Trees)
				{
					int count = (int)Math.Round(plot.TreeExpansionFactor * plot.Weight * tree.Stems);
					for (int i = 0; i < count; i++)
					{
						PointF center = new PointF(box.X + (float)random.NextDouble() * box.Width, box.Y + (float)random.NextDouble() * box.Height);
						VisualTrees.Add(tree, new VisualTree(new Circle(center)));
					}
				}
		}

		public VisualTreeCollection VisualTrees { get; private set; }

		/// <summary>
		/// The forest's extent, metres.
		/// </summary>
		public SizeF Size { get; private set; }

		public Polygon PolygonBoundary { get; private set; }
	}
}
