/*
 * Exercises the diagram list window and DiagramControl, mostly inside the running program. Each
 * test loads Stand.xml afresh, alters it, makes it the active project, checks entries in the list
 * and reads back the pages that open. Curves flattens a ZedGraph pane into a comparable string,
 * and the private context menu builder and getValue are reached through reflection. The last tests
 * build DiagramControl straight from a project, without the main window, to check class bucketing,
 * which diagrams offer series copying, and how values are read.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Galrivik.ApplicationLayer.StandVis;
using Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.BaseLayer.Services;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Diagram;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling;
using Xunit;
using ZedGraph;

namespace StandVis.Tests
{
	public class DiagramTests
	{
		/// <summary>
		/// Short aliases for the Before and After result types, used in the Col calls.
		/// </summary>
		const TreatmentUnitResultType B = TreatmentUnitResultType.Before, A = TreatmentUnitResultType.After;
		const XAxisColumnType Period = XAxisColumnType.Period;
		/// <summary>
		/// The pine volume line as Curves prints it: period 1 appears twice, 230 before and 170
		/// after the thinning.
		/// </summary>
		const string Pine = "Volume Pine 0:180 1:230 1:170 2:215";
		/// <summary>
		/// An array, so it can serve directly as the program's argument list in App.Run.
		/// </summary>
		static readonly string[] Stand = { App.Data("Stand.xml") };

		static Project Load(Action<Project> change)
		{
			// Each call reads the file anew, so a change made for one test never reaches the file
			// or another test.
			Project p = Project.Load(Stand[0]);
			change(p);
			return p;
		}

		// What OpenProjectCommand does once the file is read.
		static void Open(Project p)
		{
			// Setting the active project raises its change event, and that event is what makes the
			// main window and any open diagram list reload.
			Service<IProjectService>.Get().ActiveProject = p;
		}

		static DiagramSelection Selection(MainForm mf)
		{
			App.MenuItem(mf.MainMenuStrip, "View", "Diagrams...").PerformClick();
			// Last, because a test may open the list more than once while earlier windows are
			// still open.
			return Application.OpenForms.OfType<DiagramSelection>().Last();
		}

		// Checks the entries, clicks View and gives the diagrams of the pages it opened.
		static DiagramControl[] View(MainForm mf, DiagramSelection sel, params int[] entries)
		{
			TabControl tabs = App.Find<TabControl>(mf);
			// Pages are counted before the click, so only those this View opens are returned, and
			// none when the list refuses.
			int open = tabs.TabPages.Count;
			foreach (int i in entries)
				App.Find<CheckedListBox>(sel).SetItemChecked(i, true);
			App.Find<Button>(sel).PerformClick();
			return tabs.TabPages.Cast<TabPage>().Skip(open).Select(p => (DiagramControl)p.Controls[0]).ToArray();
		}

		static string[] Texts(Control c)
		{
			return c.Controls.Cast<Control>().SelectMany(x => new[] { x.Text }.Concat(Texts(x))).ToArray();
		}

		static GraphPane Pane(DiagramControl c)
		{
			return App.Find<ZedGraphControl>(c).GraphPane;
		}

		// Each curve as "label x:y …", curves joined by " | ".
		static string Curves(DiagramControl c)
		{
			// X keeps its default formatting; Y is printed invariantly with at most three
			// decimals, so 21.456 stays and 25.1 loses its trailing zeros.
			return string.Join(" | ", Pane(c).CurveList.Select(k => k.Label.Text + string.Concat(Enumerable.Range(0, k.Points.Count)
				.Select(i => " " + k.Points[i].X + ":" + k.Points[i].Y.ToString("0.###", CultureInfo.InvariantCulture)))));
		}

		static ToolStripMenuItem[] Menu(DiagramControl c)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			// Calls the handler ZedGraph raises before it shows its context menu, on a fresh strip
			// as for a right-click on the background; the OfType filter drops separators.
			typeof(DiagramControl).GetMethod("zedGraphControl1_ContextMenuBuilder", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { App.Find<ZedGraphControl>(c), menu, Point.Empty, ZedGraphControl.ContextMenuObjectState.Background });
			return menu.Items.OfType<ToolStripMenuItem>().ToArray();
		}

		static string Items(DiagramControl c)
		{
			// Disabled items are marked (off), so one string shows both the offered items and
			// their state.
			return string.Join("|", Menu(c).Select(i => i.Text + (i.Enabled ? "" : "(off)")));
		}

		static void Click(DiagramControl c, string item)
		{
			Menu(c).First(i => i.Text == item).PerformClick();
		}

		static Column Col(string property, SpeciesGroupCode? species, TreatmentUnitResultType type, bool groups = false)
		{
			return new Column(typeof(StandStateData).GetProperty(property), species, type) { UseUserDefinedSpeciesGroups = groups };
		}

		static DiagramDefinition Def(ChartType chart, XAxisColumnType x, params Column[] columns)
		{
			DiagramDefinition d = new DiagramDefinition { Header = "H", ChartType = chart, XAxisType = x };
			d.YAxisColumns.AddRange(columns);
			return d;
		}

		// A diagram of the project's first unit, built as DiagramSelection builds it.
		static DiagramControl Chart(Project p, DiagramDefinition d)
		{
			// The species class table is registered before building, and the control gets its own
			// TreatmentManager, so it does not depend on the main window.
			ControlTableManager.AddControlTable(typeof(SpeciesClassControlTable));
			return new DiagramControl(p, new TreatmentManager { TreatmentUnit = p.TreatmentUnits[0] }, d);
		}

		[Fact]
		public void DiagramsMenuListsTheDiagramsAndViewOpensTheCheckedOnesAsTitledPages()
		{
			App.Run(Stand, mf =>
			{
				// Diagram 2 loses its name and header, so its list entry is empty and its tab
				// falls back to the placeholder.
				Open(Load(p => { p.Diagrams[2].Name = null; p.Diagrams[2].Header = ""; }));
				DiagramSelection sel = Selection(mf);
				CheckedListBox list = App.Find<CheckedListBox>(sel);
				Assert.Contains("Standwise Diagram manager", Texts(sel));
				Assert.Equal(new object[] { "Pine volume", "Basal area", "", "Diameter classes" }, list.Items.Cast<object>());
				Assert.Equal(3, View(mf, sel, 0, 1, 2).Length);
				TabControl tabs = App.Find<TabControl>(mf);
				// Name, else Header, else a placeholder.
				Assert.Equal(new[] { "Table", "Pine volume", "Basal area", "{diagram}" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
				// The last opened page becomes the selected one, and the checks are cleared once
				// View has run.
				Assert.Same(tabs.TabPages[3], tabs.SelectedTab);
				Assert.Empty(list.CheckedIndices);
			});
		}

		[Fact]
		public void ViewWithoutTreatmentUnitSaysWhyAndAnotherProjectReloadsTheList()
		{
			App.Run(Stand, mf =>
			{
				// The list is opened before the project changes, so it has to reload in place.
				DiagramSelection sel = Selection(mf);
				Open(Load(p => { p.TreatmentUnits.Clear(); p.Diagrams.RemoveRange(1, 3); }));
				CheckedListBox list = App.Find<CheckedListBox>(sel);
				Assert.Equal(new object[] { "Pine volume" }, list.Items.Cast<object>());
				// With no treatment unit, View opens nothing and the reason shows in the list
				// window instead.
				Assert.Empty(View(mf, sel, 0));
				Assert.Contains("Diagrams need a project with a treatment unit.", Texts(sel));
				// The closed window no longer follows project changes; nor must the close of the
				// main window with a selection open throw.
				sel.Close();
				Open(Project.Load(Stand[0]));
				// The reopened project has four diagrams, yet the closed list keeps its single
				// entry.
				Assert.Single(list.Items);
				Selection(mf);
			});
		}

		[Fact]
		public void PeriodDiagramsDrawLineBarStackedAndScatterSeries()
		{
			App.Run(Stand, mf =>
			{
				// The scatter diagram is appended as entry 4; entry 3, the class diagram, is left
				// out here.
				Open(Load(p => p.Diagrams.Add(Def(ChartType.ScatterPlot, Period, Col("MeanHeight", null, B)))));
				DiagramControl[] c = View(mf, Selection(mf), 0, 1, 2, 4);
				// Before and After of the pine volume as one series, a step at the thinning.
				Assert.Equal(Pine, Curves(c[0]));
				Assert.IsType<LineItem>(Pane(c[0]).CurveList[0]);
				Assert.Equal(new double[] { 0, 4, 1 }, new[] { Pane(c[0]).XAxis.Scale.Min, Pane(c[0]).XAxis.Scale.Max, Pane(c[0]).XAxis.Scale.MajorStep });
				Assert.Equal("Period m3sk/ha", Pane(c[0]).XAxis.Title.Text + " " + Pane(c[0]).YAxis.Title.Text);
				Assert.Equal("Basal area 0:21.456 1:25.1 2:22", Curves(c[1]));
				Assert.Equal(-1, Pane(c[1]).XAxis.Scale.Min);
				Assert.Equal(BarType.Cluster, Pane(c[1]).BarSettings.Type);
				Assert.Equal("Conifers 0:750 1:750 2:550 | Broadleaves 0:200 1:200 2:0", Curves(c[2]));
				Assert.Equal(BarType.Stack, Pane(c[2]).BarSettings.Type);
				// The mean height is missing before the thinning and in period 2: drawn as 0.
				Assert.Equal("Mean height 0:17.25 1:0 1:19 2:0", Curves(c[3]));
				// A scatter plot keeps its points but hides the line between them.
				Assert.False(((LineItem)Pane(c[3]).CurveList[0]).Line.IsVisible);
			});
		}

		[Fact]
		public void UserDefinedSpeciesGroupsTakeTheProjectsSpeciesClassTable()
		{
			string file = Path.GetTempFileName();
			// A copy of the stand whose species class table has three groups instead of two, each
			// with its own name and colour; the copy is passed as the program's argument, so its
			// table is the one read at start.
			File.WriteAllText(file, File.ReadAllText(Stand[0]).Replace("\"0 0 1 1\" ColorNames=\"DarkGreen Orange\"", "\"0 1 1 2\" ColorNames=\"Navy Gold Gray\"")
				.Replace("Conifers<", "Pine<").Replace("Broadleaves<", "Spruce, birch</Name><Name>Other<"));
			App.Run(new[] { file }, mf =>
			{
				DiagramControl c = View(mf, Selection(mf), 2)[0];
				// The file's table: three groups with their names and colours.
				Assert.Equal("Pine 0:600 1:600 2:450 | Spruce, birch 0:350 1:350 2:100 | Other 0:0 1:0 2:0", Curves(c));
				// In each period the groups add up to what the two-group diagram shows: 600 + 350
				// = 750 + 200, and 450 + 100 = 550 in period 2; the colours follow the table's
				// order.
				Assert.Equal(new[] { Color.Navy, Color.Gold, Color.Gray }, Pane(c).CurveList.Select(k => k.Color));
			});
			File.Delete(file);
		}

		[Fact]
		public void ClassDiagramBucketsTheUncutTreesOfTheShownPeriodAndStepsThroughPeriods()
		{
			App.Run(Stand, mf =>
			{
				// The class diagram opens at the unit's current period, 2, and counts only the
				// trees still uncut there.
				DiagramControl c = View(mf, Selection(mf), 3)[0];
				Assert.Equal(new[] { "0-9", "10-19", "20-29", "30-39", "40-" }, Pane(c).XAxis.Scale.TextLabels);
				Assert.Equal("Volume per diameter class, period 2", Pane(c).Title.Text);
				// The birch is cut in period 1; the pine: 402.5 dm3 x 2 stems x 25 / 1000.
				Assert.Equal("Volume 0:0 1:0 2:20.125 3:0 4:0", Curves(c));
				Assert.Equal("Previous Period|Next Period(off)", Items(c));
				Click(c, "Previous Period");
				Click(c, "Previous Period");
				Assert.Equal("Volume per diameter class, period 0", Pane(c).Title.Text);
				Assert.Equal("Volume 0:1 1:11 2:0 3:0 4:0", Curves(c));
				Assert.Equal("Previous Period(off)|Next Period", Items(c));
				Click(c, "Next Period");
				// One step forward reaches period 1, where the pine alone gives 15.5 in the 20-29
				// class.
				Assert.Equal("Volume 0:0 1:0 2:15.5 3:0 4:0", Curves(c));
			});
		}

		[Fact]
		public void ClassDiagramOfAnotherPropertyShowsTheConfigurationError()
		{
			App.Run(Stand, mf =>
			{
				// With the class diagram switched to basal area, View opens nothing and reports
				// the message, which is matched with its double space.
				Open(Load(p => p.Diagrams[3].YAxisColumns[0].PropertyName = "BasalArea"));
				DiagramSelection sel = Selection(mf);
				Assert.Empty(View(mf, sel, 3));
				Assert.Contains("The column cannot be used  in a classdiagram", Texts(sel));
			});
		}

		[Fact]
		public void ContextMenuSavesClearsAndShowsOnlyCopiedSeries()
		{
			App.Run(Stand, mf =>
			{
				// A single line of pine volume offers saving only, since there is nothing yet to
				// clear or filter.
				DiagramControl c = View(mf, Selection(mf), 0)[0];
				Assert.Equal("Save last data series", Items(c));
				string offered = null;
				// The answer is queued before the click because the dialog is modal; it records
				// the suggested name and colour, then accepts a different name and colour.
				App.When<CopySeriesDialog>(d => { offered = d.SeriesName + " " + d.SeriesColor.Name; d.SeriesName = "Plan A"; d.SeriesColor = Color.Navy; d.AcceptButton.PerformClick(); });
				Click(c, "Save last data series");
				Assert.Equal("Volume Pine Red", offered);
				// Substring(11) drops the label Volume Pine and keeps the points; the saved copy
				// is listed first, ahead of the live series.
				Assert.Equal("Plan A" + Pine.Substring(11) + " | " + Pine, Curves(c));
				Assert.Equal(Color.Navy, Pane(c).CurveList[0].Color);
				Assert.Equal("Save last data series|Clears all saved data series|Show only copied data series", Items(c));
				Click(c, "Show only copied data series");
				Assert.Equal("Plan A" + Pine.Substring(11), Curves(c));
				// While the view is filtered, the menu offers the way back in place of clearing
				// and filtering.
				Assert.Equal("Save last data series|Show all data series", Items(c));
				Click(c, "Show all data series");
				Assert.Equal("Plan A" + Pine.Substring(11) + " | " + Pine, Curves(c));
				Click(c, "Clears all saved data series");
				Assert.Equal(Pine, Curves(c));
				// Past the 20 colours the suggestions start over.
				for (int i = 1; i <= 20; i++)
				{
					App.When<CopySeriesDialog>(d => { offered = d.SeriesColor.Name; d.AcceptButton.PerformClick(); });
					Click(c, "Save last data series");
				}
				Assert.Equal("Green", offered);
			});
		}

		[Fact]
		public void DiagramFollowsAChangeOfTheTreatmentUnit()
		{
			App.Run(Stand, mf =>
			{
				// The class diagram is stepped back twice, to period 0, before the unit changes
				// under it.
				DiagramControl[] c = View(mf, Selection(mf), 0, 3);
				c[1].MovePrev();
				c[1].MovePrev();
				Open(Load(p => p.TreatmentUnits[0].CurrentPeriod = 1));
				// With the current period now 1, the line ends at period 1 and keeps both of its
				// points there.
				Assert.Equal("Volume Pine 0:180 1:230 1:170", Curves(c[0]));
				// The class diagram moves to the new current period rather than staying at period
				// 0.
				Assert.Equal("Volume per diameter class, period 1", Pane(c[1]).Title.Text);
				Assert.Equal("Volume 0:0 1:0 2:15.5 3:0 4:0", Curves(c[1]));
			});
		}

		[Fact]
		public void ClassesClampIntoTheOpenLastClassAndEachColumnWeighsItsPeriodsTrees()
		{
			Project p = Load(s =>
			{
				Tree pine = s.TreatmentUnits[0].PredictionUnits[0].Trees[0], birch = s.TreatmentUnits[0].PredictionUnits[0].Trees[1];
				// The pine's period 2 diameter goes past the last class bound and the birch's
				// becomes NaN; marking the birch living keeps it in the count.
				pine.DiameterArray[2] = 137;
				birch.DiameterArray[2] = double.NaN;
				birch.TreeCategoryArray[2] = TreeCategory.Living;
			});
			// Classes and ClassWidth 0: ten classes of 10. 137 goes to the last, NaN to the first.
			DiagramControl c = Chart(p, Def(ChartType.Bar, XAxisColumnType.DiameterClass, Col("Volume", null, B), Col("NoOfStems", null, B)));
			Assert.Equal("90-", Pane(c).XAxis.Scale.TextLabels[9]);
			// Each column plots its own property.
			Assert.Equal("Volume 0:1.75 1:0 2:0 3:0 4:0 5:0 6:0 7:0 8:0 9:20.125 | Stems 0:25 1:0 2:0 3:0 4:0 5:0 6:0 7:0 8:0 9:50", Curves(c));
			// Three steps back stop at period 0, and three steps forward stop at the current
			// period 2.
			c.MovePrev();
			c.MovePrev();
			c.MovePrev();
			Assert.Equal("H, period 0", Pane(c).Title.Text);
			c.MoveNext();
			c.MoveNext();
			c.MoveNext();
			Assert.Equal("H, period 2", Pane(c).Title.Text);
			DiagramControl age = Chart(p, Def(ChartType.LineChart, XAxisColumnType.Age, Col("NoOfStems", null, B)));
			// By age in classes of 10, the birch's 30 falls in class 3 and the pine's 52 in class
			// 5.
			Assert.Equal("Stems 0:0 1:0 2:0 3:25 4:0 5:50 6:0 7:0 8:0 9:0", Curves(age));
		}

		[Fact]
		public void CopyingIsOfferedOnlyForOneLiveSeries()
		{
			Project p = Load(s => { });
			// True when the built diagram's context menu offers saving.
			Func<DiagramDefinition, bool> offered = d => Items(Chart(p, d)).Contains("Save last data series");
			DiagramDefinition pair = Def(ChartType.LineChart, Period, Col("Volume", SpeciesGroupCode.Pine, B), Col("Volume", SpeciesGroupCode.Pine, A));
			// Before and after of one property and species are drawn as one series, so copying is
			// offered.
			Assert.True(offered(pair));
			Assert.False(offered(Def(ChartType.LineChart, Period, Col("Volume", SpeciesGroupCode.Pine, B), Col("BasalArea", null, B))));
			Assert.True(offered(Def(ChartType.Bar, Period, Col("BasalArea", null, B))));
			// The same pair drawn as bars is not offered, and neither are stacked bars, user
			// species groups, an age axis or an x column.
			Assert.False(offered(Def(ChartType.Bar, Period, pair.YAxisColumns.ToArray())));
			Assert.False(offered(Def(ChartType.StackedBarChart, Period, Col("BasalArea", null, B))));
			Assert.False(offered(Def(ChartType.LineChart, Period, Col("NoOfStems", null, B, true))));
			Assert.False(offered(Def(ChartType.Bar, XAxisColumnType.Age, Col("Volume", null, B))));
			DiagramDefinition xColumn = Def(ChartType.LineChart, Period, Col("BasalArea", null, B));
			xColumn.XAxisColumns.Add(Col("MeanHeight", null, B));
			Assert.False(offered(xColumn));
			// A text column draws no curve, so there is no last series to save.
			Assert.False(offered(Def(ChartType.LineChart, Period, new Column(typeof(HarvestData).GetProperty("Name"), null, TreatmentUnitResultType.Treatment))));
		}

		[Fact]
		public void GetValueReadsBySpeciesByPeriodOrPlain()
		{
			// getValue is private: it is called on an empty DiagramControl, and the reflection
			// wrapper is stripped so the thrown exception type can be asserted.
			MethodInfo method = typeof(DiagramControl).GetMethod("getValue", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<object, string, object, double?> get = (data, property, index) =>
			{
				try { return (double?)method.Invoke(new DiagramControl(), new[] { data, data.GetType().GetProperty(property), index }); }
				catch (TargetInvocationException e) { throw e.InnerException; }
			};
			StandStateData s = new StandStateData { Volume = new SpeciesCollection { Values = new[] { 1.0, 2, 3, 4 } }, BasalArea = 5 };
			// A species collection is read at the species code, which for Birch gives the third
			// value, 3.
			Assert.Equal(3.0, get(s, "Volume", SpeciesGroupCode.Birch));
			Assert.Null(get(s, "NoOfStems", SpeciesGroupCode.Birch));
			Assert.Equal(5.0, get(s, "BasalArea", null));
			Assert.Null(get(s, "MeanHeight", null));
			Assert.Equal(12.0, get(new Tree { DiameterArray = new[] { 10.0, 12 } }, "DiameterArray", 1));
			// Passing an index for a plain double value is refused with an ApplicationException.
			Assert.Throws<ApplicationException>(() => get(s, "BasalArea", 1));
		}
	}
}
