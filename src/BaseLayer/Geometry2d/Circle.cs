using System.Drawing;

namespace Teldevex.Galrivik.BaseLayer.Geometry2d
{
	/// <summary>
	/// A circle in the plane, known by its centre.
	/// </summary>
	public class Circle
	{
		public Circle(PointF center)
		{
			Center = center;
		}

		public PointF Center { get; private set; }
	}
}
