/*
 * Drives the StandVis main form through UI tests of its result table, and checks one ColumnHandler
 * directly without a form. Most tests first fix the chosen columns with Choose, then App.Run opens
 * the stand project, and the callback reads the grid back as '|'-joined strings. Choose and Show
 * both work on the single list that ColumnManager.LoadColumnsFromStore returns, so a test must
 * leave it empty or saved as it expects. Restart resets the static caches so that a later App.Run
 * loads columns and configuration as a new process would. The column form tests register their
 * answer before clicking the entry that opens the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Galrivik.ApplicationLayer.StandVis;
using Teldevex.Galrivik.ApplicationLayer.StandVis.Table;
using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.DomainLayer.UserDefined;
using Teldevex.Galrivik.DomainLayer.ValueModel;
using Xunit;
using R = Teldevex.Galrivik.DomainLayer.CommonForestModels.TreatmentUnitResultType;

namespace StandVis.Tests
{
	public class TableTests
	{
		/// <summary>
		/// Project file passed to every App.Run; the project-switching test also copies its text to
		/// build a second project.
		/// </summary>
		static readonly string[] Args = { App.Data("Stand.xml") };
		/// <summary>
		/// Header row of the table when no period is split: three label columns and one per period.
		/// </summary>
		const string Heads = "Result type|Variable|Unit|Period 0|Period 1|Period 2";
		/// <summary>
		/// Expected row when basal area before is the only column. 21.46 is the project's 21.456
		/// shown with two decimals, as the project-switching test shows by replacing that number
		/// with 30.
		/// </summary>
		const string BasalArea = "Stand|Basal area Before|m2/ha|21.46|25.1|22";

		static ColumnHandler Col(Type type, string property, R resultType, SpeciesGroupCode? species = null)
		{
			// The property is looked up by reflection on the type, so the name must match a public
			// property of that type.
			return new ColumnHandler(type.GetProperty(property), species, resultType);
		}

		/// <summary>Stores these columns as the chosen ones, in the list every panel shares.</summary>
		static void Choose(params ColumnHandler[] columns)
		{
			// The returned list is the one the panels read, so it is refilled in place; saving it
			// lets a run after Restart load the same columns.
			List<ColumnHandler> list = ColumnManager.LoadColumnsFromStore();
			list.Clear();
			list.AddRange(columns);
			ColumnManager.SaveColumnsToStore();
		}

		/// <summary>Forgets what a new process would not know: the cached columns and the configuration.</summary>
		static void Restart()
		{
			// Nulling these static fields makes the next LoadColumnsFromStore and
			// Configuration.Instance read again from the saved configuration.
			typeof(ColumnManager).GetField("_columns", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(Configuration).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		static DataGridView Grid(MainForm mf)
		{
			return App.Find<DataGridView>(mf, "dataGridView1");
		}

		/// <summary>
		/// Reloads the shown table with these columns, as a project change does, then unchooses
		/// them: a fault fails this test only, leaving no half-built panel or column behind.
		/// </summary>
		static DataGridView Show(MainForm mf, params ColumnHandler[] columns)
		{
			// The columns are added but never saved. Callers run Choose() with nothing first, so
			// after the finally the list is empty again and the stored choice is unchanged.
			List<ColumnHandler> list = ColumnManager.LoadColumnsFromStore();
			list.AddRange(columns);
			try { App.Find<TablePanel>(mf).ReloadData(); }
			finally { list.Clear(); }
			return Grid(mf);
		}

		/// <summary>Opens the column form by this entry and answers it; a failing answer cancels the form.</summary>
		static void Answer(ToolStripItem entry, Action<SelectTableColumnsForm> answer)
		{
			// The answer runs while the form is open, inside PerformClick. A failure is caught
			// there and the form closed so that PerformClick returns; the failure is then rethrown
			// here so the test fails with its cause.
			Exception error = null;
			App.When<SelectTableColumnsForm>(form =>
			{
				try { answer(form); }
				catch (Exception ex) { error = ex; form.Close(); }
			});
			entry.PerformClick();
			if (error != null)
				throw new Exception("Answering the column form failed", error);
		}

		static string Headers(DataGridView grid)
		{
			// For example, with no split period this gives exactly Heads.
			return string.Join("|", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
		}

		static string[] Rows(DataGridView grid)
		{
			// A null cell value joins as an empty string, so an empty cell shows as nothing
			// between two bars, as in "25.1||22".
			return grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();
		}

		static TreeNode Node(TreeView tree, params string[] path)
		{
			// Each step matches a child's text exactly, and First throws if there is none; an
			// empty path returns null.
			TreeNodeCollection nodes = tree.Nodes;
			TreeNode node = null;
			foreach (string text in path)
				nodes = (node = nodes.Cast<TreeNode>().First(n => n.Text == text)).Nodes;
			return node;
		}

		static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
		{
			// Every node in depth-first order, parent before its children; the tests use it to
			// collect checked nodes.
			return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
		}

		[Fact]
		public void TableShowsTheUnitsResultsAVariableARowAndAPeriodAColumn()
		{
			// Empties the stored choice, so only the columns passed to Show appear.
			Choose();
			App.Run(Args, mf =>
			{
				DataGridView grid = Show(mf, Col(typeof(StandStateData), "BasalArea", R.Before), Col(typeof(StandStateData), "Volume", R.Before, SpeciesGroupCode.Pine),
					Col(typeof(SpeciesClassData), "Volume", R.Before), Col(typeof(UserResultData), "UserResult1", R.Before),
					Col(typeof(HarvestData), "Name", R.Treatment), Col(typeof(HarvestData), "HarvestedVolume", R.Treatment),
					Col(typeof(SiteData), "SiteIndex", R.Treatment), Col(typeof(StandObjectData), "UserColumn1", R.Treatment),
					Col(typeof(StandStateData), "MeanHeight", R.After));
				// Period 1 is split into [0] and [1] because two harvests fall in it, Thinning and
				// Cleaning; other values of that period go in [0] only, as basal area's 25.1 does.
				Assert.Equal("Result type|Variable|Unit|Period 0|Period 1  [0] |Period 1  [1] |Period 2", Headers(grid));
				// Rows come sorted by result type, then variable. The species class volume column
				// gives one row per class, Broadleaves and Conifers.
				Assert.Equal(new[]
				{
					"Harvest|Harvested volume|m3sk/ha||80|15|",
					"Harvest|Treatment|||Thinning|Cleaning|",
					"SiteData|Site index|m|24|||",
					"Species classes|Broadleaves Volume Before|m3sk/ha|12|||",
					"Species classes|Conifers Volume Before|m3sk/ha|220|||",
					"Stand|Basal area Before|m2/ha|21.46|25.1||22",
					"Stand|Mean height After|m||19||",
					"Stand|Volume Before Pine|m3sk/ha|180|230||215",
					"StandObjectData|Column 1 : Drainage||Ditched|||",
					"User results|Ditch cost Before||1.5|||",
				}, Rows(grid));
				// Row 7 is the pine volume row in the list above; its variable cell carries the
				// variable's description as its tooltip.
				Assert.Equal("Standing volume over bark (m3sk/ha)", grid.Rows[7].Cells[1].ToolTipText.Trim());
				Assert.Equal("Drainage", grid.Rows[8].Cells[1].ToolTipText.Trim());
			});
		}

		static string Texts(IEnumerable<TreeNode> nodes)
		{
			return string.Join(",", nodes.Select(n => n.Text));
		}

		[Fact]
		public void SelectVariablesSavesOnOkClearsAndCancelsAndSurvivesARestart()
		{
			Choose(Col(typeof(StandStateData), "BasalArea", R.Before), Col(typeof(StandStateData), "Volume", R.Before, SpeciesGroupCode.Pine));
			string[] seen = null;
			App.Run(Args, mf => Answer(App.Find<ToolStrip>(mf, "toolStrip1").Items["selectColumnsToolStripButton"], form =>
			{
				TreeView tree = App.Find<TreeView>(form);
				// Captured while the form is open: the top level, the groups under After and
				// Treatment, and the variables under Before/Stand. The checked nodes are the
				// leaves of the stored choice: "Pine" under Volume and "Basal area".
				seen = new[] { Texts(tree.Nodes.Cast<TreeNode>()), Texts(Node(tree, "After").Nodes.Cast<TreeNode>()), Texts(Node(tree, "Treatment").Nodes.Cast<TreeNode>()),
					Texts(Node(tree, "Before", "Stand").Nodes.Cast<TreeNode>()), Texts(All(tree.Nodes).Where(n => n.Checked)) };
				// Adding site index and pressing OK saves three columns, which the run after
				// Restart must load back.
				Node(tree, "Treatment", "SiteData", "Site index").Checked = true;
				App.Find<Button>(form, "btnOk").PerformClick();
			}));
			Assert.Equal(new[] { "Before,After,Treatment", "Species classes,Stand,User results,Value", "Harvest,SiteData,StandObjectData",
				"Volume,Stems,Basal area,Mean height", "Pine,Basal area" }, seen);
			Restart();
			App.Run(Args, mf =>
			{
				// Fetched inside the run, after Restart dropped the old configuration instance.
				ConfigurationStore store = Configuration.Instance.GetStore("TableColumns");
				// The site index row has no split period, so it has only three period cells.
				Assert.Equal(new[] { "SiteData|Site index|m|24||", BasalArea, "Stand|Volume Before Pine|m3sk/ha|180|230|215" }, Rows(Grid(mf)));
				Answer(App.MenuItem(mf.MainMenuStrip, "Table", "Select variables..."), form =>
				{
					seen = new[] { Texts(All(App.Find<TreeView>(form).Nodes).Where(n => n.Checked)) };
					// Clearing unchecks every node in the form, but Cancel then discards that, so
					// the grid keeps 3 rows and the store keeps a count of 3.
					App.Find<Button>(form, "_clearSelectionButton").PerformClick();
					seen = new[] { seen[0], Texts(All(App.Find<TreeView>(form).Nodes).Where(n => n.Checked)) };
					App.Find<Button>(form, "btnCancel").PerformClick();
				});
				Assert.Equal(new[] { "Pine,Basal area,Site index", "" }, seen);
				Assert.Equal(3, Grid(mf).Rows.Count);
				Assert.Equal(3, store.GetInt32("ColumnCount", -1));
				// The grid's context menu opens the same form; clear then OK saves an empty
				// choice, giving 0 rows and a stored count of 0.
				Answer(Grid(mf).ContextMenuStrip.Items["selectVariablesToShowInTableToolStripMenuItem1"], form =>
				{
					App.Find<Button>(form, "_clearSelectionButton").PerformClick();
					App.Find<Button>(form, "btnOk").PerformClick();
				});
				Assert.Equal(0, Grid(mf).Rows.Count);
				Assert.Equal(0, store.GetInt32("ColumnCount", -1));
			});
		}

		/// <summary>
		/// Writes one entry's keys, each suffixed by its index. A null type stores RemovedData,
		/// which is not expected to load. The species key is written only when given.
		/// </summary>
		static void Put(ConfigurationStore store, int i, Type type, string property, string resultType, string species = null, string assembly = "StandVis")
		{
			store.SetString("ColumnAssembly" + i, assembly);
			store.SetString("ColumnType" + i, type == null ? "Teldevex.Galrivik.DomainLayer.CommonForestModels.RemovedData" : type.FullName);
			store.SetString("ColumnProperty" + i, property);
			store.SetString("ColumnResultType" + i, resultType);
			if (species != null)
				store.SetString("ColumnSpecies" + i, species);
		}

		[Fact]
		public void StoredColumnsThatNoLongerFitOrRepeatAreDropped()
		{
			ConfigurationStore store = Configuration.Instance.GetStore("TableColumns");
			// Clears every stored value, so only the entries written below exist.
			store.Values.Clear();
			Put(store, 0, typeof(StandStateData), "BasalArea", "Before");
			Put(store, 1, typeof(StandStateData), "BasalArea", "Before", "Pine"); // species ignored: a repeat
			Put(store, 2, typeof(StandStateData), "Volume", "Before"); // no species
			Put(store, 3, typeof(StandStateData), "Volume", "Before", "pine"); // species names are case-sensitive
			Put(store, 4, typeof(StandStateData), "Gone", "Before");
			Put(store, 5, null, "BasalArea", "Before");
			Put(store, 6, typeof(StandStateData), "BasalArea", "After", null, "GoneAssembly");
			Put(store, 7, typeof(HarvestData), "Name", ""); // falls back to Treatment
			// A count of 9 makes the loader also try index 8, which has no keys.
			store.SetInt32("ColumnCount", 9); // entry 8 has no keys
			// Saved before Restart so that the load below reads these entries from the saved
			// configuration.
			Configuration.Instance.Save();
			Restart();
			// Only entries 0 and 7 load. Entry 1 repeats entry 0, entries 2 and 3 give no valid
			// species, entry 4 names no property, entry 5 names no type and entry 6 names another
			// assembly.
			Assert.Equal(new[] { "Stand.Basal area Before", "Harvest.Treatment" }, ColumnManager.LoadColumnsFromStore().Select(c => c.FullName));
			// Restart again so that the run loads the columns from the store once more, not from
			// the list loaded above.
			Restart();
			App.Run(Args, mf => Assert.Equal(new[] { "Harvest|Treatment|||Thinning|Cleaning|", "Stand|Basal area Before|m2/ha|21.46|25.1||22" }, Rows(Grid(mf))));
		}

		[Fact]
		public void TerminalValueColumnsGetNoRowAndShiftNoLabels()
		{
			Choose();
			// The terminal value column adds no row and splits no period, so the result equals the
			// single basal area row.
			App.Run(Args, mf => Assert.Equal(new[] { BasalArea }, Rows(Show(mf, Col(typeof(ValueData), "TerminalValue", R.Before), Col(typeof(StandStateData), "BasalArea", R.Before)))));
		}

		[Fact]
		public void CopyTablePutsHeadersAndRowsOnTheClipboardTabSeparated()
		{
			Choose(Col(typeof(StandStateData), "BasalArea", R.Before));
			App.Run(Args, mf =>
			{
				// Cleared first so that text left from before cannot pass the check.
				Clipboard.Clear();
				App.Find<ToolStrip>(mf, "toolStrip1").Items["copyToolStripButton"].PerformClick();
				string nl = Environment.NewLine;
				// Headers and each row, with tabs in place of bars, every line ending with
				// Environment.NewLine, the last included.
				Assert.Equal(Heads.Replace("|", "\t") + nl + BasalArea.Replace("|", "\t") + nl, Clipboard.GetText());
			});
		}

		[Fact]
		public void FirstHeaderClicksSortByResultTypeThenVariableTurningTheDirection()
		{
			Choose(Col(typeof(StandStateData), "Volume", R.Before, SpeciesGroupCode.Pine), Col(typeof(HarvestData), "Name", R.Treatment), Col(typeof(StandStateData), "BasalArea", R.Before));
			App.Run(Args, mf =>
			{
				DataGridView grid = Grid(mf);
				// Reads the variable cell of each row in the order shown.
				Func<string> order = () => string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
				// A protected method, invoked by reflection; a row index of -1 makes the event a
				// click on column 0's header.
				MethodInfo click = typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
				// The starting order is by result type, then variable: Harvest before Stand, and
				// basal area before volume.
				string ascending = "Treatment,Basal area Before,Volume Before Pine";
				Assert.Equal(ascending, order());
				click.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(0, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
				Assert.Equal("Volume Before Pine,Basal area Before,Treatment", order());
				Assert.Equal(SortOrder.Descending, grid.Columns[0].HeaderCell.SortGlyphDirection);
				click.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(0, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
				Assert.Equal(ascending, order());
			});
		}

		static void OpenProject(MainForm mf, string file)
		{
			// The dialog's answer is set before the menu click that shows the dialog.
			App.AnswerFileDialog(d => file);
			App.MenuItem(mf.MainMenuStrip, "File", "Open project...").PerformClick();
		}

		[Fact]
		public void OpeningAnotherProjectReloadsTheTable()
		{
			string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"), empty = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			// A copy of the project whose basal area of 21.456 becomes 30.
			File.WriteAllText(other, File.ReadAllText(Args[0]).Replace("21.456", "30"));
			File.WriteAllText(empty, "<Project />");
			Choose(Col(typeof(StandStateData), "BasalArea", R.Before));
			try
			{
				App.Run(Args, mf =>
				{
					OpenProject(mf, other);
					Assert.Equal(new[] { BasalArea.Replace("21.46", "30") }, Rows(Grid(mf)));
					OpenProject(mf, empty);
					// A project with no content gives no rows; pressing OK in the column form
					// afterwards must not bring any back.
					Assert.Empty(Rows(Grid(mf)));
					Answer(App.MenuItem(mf.MainMenuStrip, "Table", "Select variables..."), form => App.Find<Button>(form, "btnOk").PerformClick());
					Assert.Empty(Rows(Grid(mf)));
				});
			}
			finally
			{
				File.Delete(other);
				File.Delete(empty);
			}
		}

		[Fact]
		public void AddColumnRoundsToTheDecimalsAndLeavesMissingValuesEmpty()
		{
			ControlTableManager.AddControlTable(typeof(SpeciesClassControlTable)); // as Main does
			// NaN marks missing values. The species values give 180.04 for Pine and NaN for
			// Spruce.
			var stand = new StandStateData { BasalArea = double.NaN, MeanHeight = 17.26, Volume = new SpeciesCollection { Values = new[] { 180.04, double.NaN, 0, 0 } } };
			var result = new Result { BeforeData = { stand, new UserResultData { UserResult1 = 1.23456 } }, AfterData = { new StandStateData() } };
			ColumnHandler[] columns =
			{
				Col(typeof(StandStateData), "BasalArea", R.Before), Col(typeof(StandStateData), "MeanHeight", R.Before),
				Col(typeof(StandStateData), "MeanHeight", R.After), Col(typeof(StandStateData), "Volume", R.Before, SpeciesGroupCode.Pine),
				Col(typeof(StandStateData), "Volume", R.Before, SpeciesGroupCode.Spruce), Col(typeof(UserResultData), "UserResult1", R.Before),
				Col(typeof(SpeciesClassData), "Volume", R.Before),
			};
			// Headers are added first because AddColumn fills the columns of a row made from this
			// table.
			DataTable table = new DataTable();
			foreach (ColumnHandler column in columns)
				column.AddColumnHeader(table.Columns, null, null);
			DataRow row = table.NewRow();
			foreach (ColumnHandler column in columns)
				column.AddColumn(result, row, null, 0);
			// Traced: basal area NaN is empty; 17.26 rounds to 17.3; after height from an empty
			// StandStateData is empty; pine 180.04 gives 180; spruce gives "NaN"; 1.23456 gives
			// 1.235; species class volume is empty.
			Assert.Equal("|17.3||180|NaN|1.235||", string.Join("|", row.ItemArray));
		}
	}
}
