using System.Drawing;
using System.Linq;

namespace Teldevex.Galrivik.BaseLayer.Geometry2d
{
	/// <summary>
	/// A closed polygon in the plane.
	/// </summary>
	public class Polygon
	{
		private readonly PointF[] _points;

		public Polygon(PointF[] points)
		{
			_points = points;
		}

		/// <summary>
		/// The smallest rectangle holding every corner.
		/// </summary>
		public RectangleF BoundingBox
		{
			get
			{
				float minX = _points.Min(p => p.X), minY = _points.Min(p => p.Y);
				return new RectangleF(minX, minY, _points.Max(p => p.X) - minX, _points.Max(p => p.Y) - minY);
			}
		}
	}
}
