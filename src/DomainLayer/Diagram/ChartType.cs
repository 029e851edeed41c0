namespace Teldevex.Galrivik.DomainLayer.Diagram
{
	/// <summary>
	/// How a diagram draws its series.
	/// </summary>
	public enum ChartType
	{
		Bar,
		StackedBarChart,
		LineChart,
		ScatterPlot
	}
}
