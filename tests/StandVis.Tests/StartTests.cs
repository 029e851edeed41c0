/*
 * Starts the whole program through its entry method with project file arguments and checks what
 * follows. The checks cover which project is active, how unreadable or missing files are reported,
 * and how opening another project moves the table, the diagram list and the tree list along. Other
 * tests check VisualForest's layout counts, the round trip of the configuration file, and the
 * configured UI culture. Modal dialogs are answered from timers: App.AnswerFileDialog fills in
 * file dialogs, and Answer closes ErrorDialogs and returns the last message, so a null return
 * means no error showed.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Teldevex.Galrivik.ApplicationLayer.StandVis;
using Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram;
using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;
using Teldevex.Galrivik.BaseLayer.GalrivikForms;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.BaseLayer.Services;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.StandVis;
using Xunit;

namespace StandVis.Tests
{
	public class StartTests
	{
		[Fact]
		public void ProjectFileArgumentIsOpenBeforeTheMainWindowShows()
		{
			string file = App.Data("Stand.xml");
			App.Run(new[] { file }, mf =>
			{
				Assert.Equal(file, Service<IProjectService>.Get().ActiveProject.FileName);
				Assert.Equal("Table", App.Find<TabControl>(mf).SelectedTab.Text);
				// The table panel's own menu item sits in the main menu strip.
				Assert.True(App.MenuItem(mf.MainMenuStrip, "Table").Visible);
			});
			// Once the program ends, no project is active any more.
			Assert.Null(Service<IProjectService>.Get().ActiveProject);
		}

		[Fact]
		public void UnreadableProjectFileShowsErrorDialogAndEndsTheProgram()
		{
			// One file is cut off in the middle of an element and the other is well-formed with
			// another root element; both must be refused with an XML message.
			foreach (string text in new[] { "<Project><TreatmentUnit>", "<Stand />" })
			{
				string file = TempFile("Bad.xml", text);
				bool shown = false;
				// Not App.Run: the main window must not show, and App.Run's handler would wait for it.
				string message = Answer(() => typeof(MainForm).Assembly.GetType("Teldevex.Galrivik.ApplicationLayer.StandVis.StandVisMain")
					.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { file } }), () => shown = true);
				Assert.Contains("XML", message);
				Assert.False(shown);
				Assert.Null(Service<IProjectService>.Get().ActiveProject);
			}
		}

		[Fact]
		public void MissingProjectFileStartsEmptyAndSaveTreeListShowsTheArgumentCheck()
		{
			// The file's folder exists but the file does not, so the program starts with no
			// project.
			App.Run(new[] { TempFile("Missing.xml", null) }, mf =>
			{
				Assert.Null(Service<IProjectService>.Get().ActiveProject);
				// Saving with no treatment unit fails an argument check, which is named in the
				// ErrorDialog text.
				Assert.Contains("treatmentUnit", Answer(App.MenuItem(mf.MainMenuStrip, "File", "Save tree list...").PerformClick));
			});
		}

		[Fact]
		public void OpenProjectSwitchesTableDiagramListAndTreeListAndCancelKeepsTheProject()
		{
			// A second project in a folder with a space, passed unquoted as two arguments.
			string other = TempFile("Stand 13.xml", File.ReadAllText(App.Data("Stand.xml"))
				.Replace("Stand 12", "Stand 13").Replace("CurrentPeriod=\"2\"", "CurrentPeriod=\"0\"").Replace("Pine volume", "Spruce volume"));
			// The path is split at every space, so the program has to join the arguments back into
			// one path.
			App.Run(other.Split(' '), mf =>
			{
				IProjectService projects = Service<IProjectService>.Get();
				IProject first = projects.ActiveProject;
				Assert.Equal(other, first.FileName);
				App.MenuItem(mf.MainMenuStrip, "View", "Diagrams...").PerformClick();
				CheckedListBox diagrams = App.Find<CheckedListBox>(Application.OpenForms.OfType<DiagramSelection>().Single());
				Assert.Contains("Spruce volume", diagrams.Items.Cast<string>());
				DataGridView grid = App.Find<DataGridView>(mf);
				int periods = grid.Columns.Count;

				ToolStripItem open = App.MenuItem(mf.MainMenuStrip, "File", "Open project...");
				App.AnswerFileDialog(d => null);
				// On Cancel no error shows and the same project stays active.
				Assert.Null(Answer(open.PerformClick));
				Assert.Same(first, projects.ActiveProject);

				App.AnswerFileDialog(d => App.Data("Stand.xml"));
				Assert.Null(Answer(open.PerformClick));
				Assert.Equal(App.Data("Stand.xml"), projects.ActiveProject.FileName);
				Assert.Contains("Pine volume", diagrams.Items.Cast<string>());
				// The first copy's current period is 0 and the file's is 2, and the grid is
				// expected to gain two columns.
				Assert.Equal(periods + 2, grid.Columns.Count);
				// The tree list now comes from the newly opened project.
				Assert.Equal("Treatment unit;Stand 12", SaveTreeList(mf, null)[0]);
			});
		}

		[Fact]
		public void SaveTreeListWritesEachPlotAndTreeWithItsVisualTreePositions()
		{
			string file = App.Data("Stand.xml");
			App.Run(new[] { file }, mf =>
			{
				string[] shown = new string[3];
				string[] lines = SaveTreeList(mf, shown);
				// The dialog starts in the project file's folder, with a default file name and a
				// title.
				Assert.Equal(new[] { Path.GetDirectoryName(file), "Treelist.txt", "Save treelist" }, shown);
				// The plot area of 400 m2 and the factor 25 agree, since 10000 / 400 = 25.
				Assert.Equal(new[] { "Treatment unit;Stand 12", "Plot;Plot 1",
					"TreatmentUnitGuid;7c9e6679-7425-40de-944b-e07fc1f90ae7", "PredictionUnitGuid;0b8e1c6a-3d9e-4b7a-9a6c-1f2e3d4c5b6a",
					"Plot area (prod, m2);400", "Plot weight;1", "Tree expansion factor;25", "Period;2", "",
					"Id;Dbh (cm);Species;AgeBh;Height (dm);Volume (dm3);StemsOnPlot;StemsPerHa;TreeCategory;Positions [x*y];" }, lines.Take(10));
				Assert.Equal(12, lines.Length);
				// StemsPerHa is the stems on the plot times the factor: 2 x 25 = 50 for the pine
				// and 1 x 25 = 25 for the birch.
				Assert.StartsWith("11111111-1111-1111-1111-111111111111;24.500;Pine;52;198.0;402.5;2.000;50.0000;Living;[", lines[10]);
				Assert.StartsWith("22222222-2222-2222-2222-222222222222;12.000;Birch;30;130.0;70.0;1.000;25.0000;Cut;[", lines[11]);
				// There is one position for each stem per hectare, the cut birch included.
				Assert.Equal(new[] { 50, 25 }, lines.Skip(10).Select(l => Regex.Matches(l, @"\[(\d+)\*(\d+)\] ").Count));
				// Every coordinate lies within the 100 m square.
				Assert.All(Regex.Matches(lines[10] + lines[11], @"\[(\d+)\*(\d+)\]").Cast<Match>(),
					m => Assert.True(int.Parse(m.Groups[1].Value) <= 100 && int.Parse(m.Groups[2].Value) <= 100, m.Value));
			});
		}

		[Fact]
		public void VisualForestGivesEachTreeRoundStemsPerHectareStemsInsideOneHectare()
		{
			Tree a = new Tree { Stems = 1 }, b = new Tree { Stems = 3 }, c = new Tree { Stems = 1 };
			TreatmentUnit unit = new TreatmentUnit { OriginalTreatmentUnitGuid = new Guid("7c9e6679-7425-40de-944b-e07fc1f90ae7") };
			unit.PredictionUnits.Add(new PredictionUnit { TreeExpansionFactor = 10, Weight = 0.26 });
			unit.PredictionUnits[0].Trees.AddRange(new[] { a, b });
			unit.PredictionUnits.Add(new PredictionUnit { TreeExpansionFactor = 10, Weight = 0.04, Trees = { c } });
			// Plot 1 gives 10 x 0.26 = 2.6 per stem, so a rounds 2.6 to 3 and b rounds 7.8 to 8; c
			// gets 10 x 0.04 x 1 = 0.4, rounded to 0.
			VisualForest forest = new VisualForest(unit);
			Assert.Equal(new[] { 3, 8, 0 }, new[] { a, b, c }.Select(t => forest.VisualTrees.getVisualTreeRepresentations(t).Count));
			Assert.Empty(forest.VisualTrees.getVisualTreeRepresentations(new Tree()));
			RectangleF box = forest.PolygonBoundary.BoundingBox;
			Assert.Equal(new RectangleF(0, 0, 100, 100), box);
			Assert.All(forest.VisualTrees.getVisualTreeRepresentations(b), v => Assert.True(box.Contains(v.Stem.Center), v.Stem.Center.ToString()));
			// A second forest of the same unit is seeded alike, so the positions repeat in the
			// same order.
			Assert.Equal(forest.VisualTrees.getVisualTreeRepresentations(b).Select(v => v.Stem.Center),
				new VisualForest(unit).VisualTrees.getVisualTreeRepresentations(b).Select(v => v.Stem.Center));
		}

		[Fact]
		public void ConfigurationFileKeepsItsStoresAcrossInstances()
		{
			// The folders do not exist yet, so the first save has to create them.
			string file = Path.Combine(Path.GetTempPath(), "standvis-start-" + Guid.NewGuid().ToString("N"), "sub", "Configuration.xml");
			Configuration written = new Configuration(file);
			ConfigurationStore store = written.GetStore("A");
			// Quotes, angle brackets and an ampersand check that the text survives being written
			// as XML.
			store.SetString("Text", "a \"b\" <c> & d");
			store.SetInt32("Number", -42);
			written.GetStore("B").SetString("Text", "b");
			// Saving one store writes the whole configuration, store B included.
			store.Save();
			// A configuration never read must not write over the file.
			new Configuration(file).Save();
			Configuration read = new Configuration(file);
			Assert.Equal("a \"b\" <c> & d", read.GetStore("A").GetString("Text", null));
			Assert.Equal(-42, read.GetStore("A").GetInt32("Number", 0));
			Assert.Equal("b", read.GetStore("B").GetString("Text", null));
		}

		[Fact]
		public void ConfiguredCultureIsTheUICultureAndClosingSavesTheConfiguration()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			// The setting goes to the shared instance, which the program reads at start.
			ConfigurationStore application = Configuration.Instance.GetStore("Application");
			application.SetString("Culture", "sv-SE");
			try
			{
				App.Run(new string[0], mf =>
				{
					Assert.Null(Service<IProjectService>.Get().ActiveProject);
					Assert.Equal("sv-SE", CultureInfo.CurrentUICulture.Name);
					Assert.Equal("Save treelist", Localizer.ml_string(114, ""));
				});
				// On Mono the application-data folder follows XDG_CONFIG_HOME, which App points at
				// a temporary folder.
				string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Standwise", "Configuration.xml");
				Assert.Equal("sv-SE", new Configuration(file).GetStore("Application").GetString("Culture", null));
			}
			finally
			{
				// The culture is reset so that later tests start with the default; the tests do
				// not run in parallel.
				application.SetString("Culture", "");
				CultureInfo.CurrentUICulture = culture;
			}
		}

		private static string TempFile(string name, string text)
		{
			// A fresh folder with a space in its name; a null text leaves only the path, for a
			// file that must not exist yet.
			string dir = Path.Combine(Path.GetTempPath(), "standvis start " + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, name);
			if (text != null)
				File.WriteAllText(file, text);
			return file;
		}

		/// <summary>
		/// Runs the action, closing each ErrorDialog that shows meanwhile (the last message is
		/// returned) and, when mainFormShown is given, each main window.
		/// </summary>
		private static string Answer(Action action, Action mainFormShown = null)
		{
			string message = null;
			using (Timer t = new Timer { Interval = 50 })
			{
				// The timer ticks during the modal loops the action runs, so dialogs are answered
				// while the action waits on them.
				t.Tick += delegate
				{
					// The forms are copied into a list first, because closing a form changes
					// Application.OpenForms.
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f is ErrorDialog || f is MainForm && mainFormShown != null)).ToList())
					{
						if (f is ErrorDialog)
							message = App.Find<TextBox>(f).Text;
						else
							mainFormShown();
						f.Close();
					}
				};
				t.Start();
				action();
			}
			return message;
		}

		/// <summary>
		/// Runs File → Save tree list… into a new file; the dialog's folder, file name box and
		/// title go to shown.
		/// </summary>
		private static string[] SaveTreeList(MainForm mf, string[] shown)
		{
			// A path not yet written, so the lines read back come only from the save.
			string file = TempFile("Out.txt", null);
			App.AnswerFileDialog(d =>
			{
				if (shown != null)
				{
					shown[0] = d.InitialDirectory;
					shown[1] = App.Field<ComboBox>(d, "fileNameComboBox").Text;
					shown[2] = d.Title;
				}
				return file;
			});
			// No ErrorDialog may show during the save.
			Assert.Null(Answer(App.MenuItem(mf.MainMenuStrip, "File", "Save tree list...").PerformClick));
			return File.ReadAllLines(file);
		}
	}
}
