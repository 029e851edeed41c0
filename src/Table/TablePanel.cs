/*
 * Shows a treatment unit's simulation results in a Windows Forms grid, with one row per result
 * variable and one column per period, plus frozen Result type and Variable columns and a Unit
 * column. Changes of the active project or of the manager's treatment unit lead to ReloadData,
 * which copies the unit's results and calls LoadData. LoadData builds a period-by-variable
 * DataTable from the stored column handlers, transposes it, and rebuilds the grid while keeping
 * column widths and the sort. The column handler list is loaded from storage in the constructor
 * and again on Load, and its order sets the row order. Toolbar, menu and context menu items open
 * the column chooser, copy the grid as tab-separated text, or show help.
 */
#region Using Directives

using Teldevex.Galrivik.ApplicationLayer.StandVis.Properties;

using Teldevex.Galrivik.BaseLayer.Projects;

using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using Teldevex.Galrivik.BaseLayer.Services;
using Teldevex.Galrivik.BaseLayer.EnvironmentHandling;
using Teldevex.Galrivik.BaseLayer.SettingsHandling;
using Teldevex.Galrivik.BaseLayer.GalrivikForms;

using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Galrivik.DomainLayer.ValueModel;
using System.ComponentModel;

#endregion

namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Table
{
    /// <summary>
    /// Represents a user control table object for displaying the simulation results.
    /// </summary>
    /// <remarks>
    /// The TablePanel inherits the TableAndDiagramControl class.
    /// </remarks>
	public class TablePanel :
		TableAndDiagramControl,
		IControlMenu
	{
        /// <summary>
        /// Looked up once in the constructor; the panel subscribes to its ActiveProjectChanged
        /// event there and unsubscribes in Dispose.
        /// </summary>
        private IProjectService _projectService;
        /// <summary>
        /// Column handlers loaded from storage; LoadData reads them on every build, so they must be
        /// loaded before any data is shown.
        /// </summary>
        private List<ColumnHandler> _columns;
        /// <summary>
        /// Direction for the custom first-column sort; each click on that header flips it, and
        /// LoadData reapplies it whenever column 0 is the sort target.
        /// </summary>
        private SortOrder _lastSortOrderFirstCol = SortOrder.Ascending;

        /// <summary>
        /// Orders grid rows by the Result type cell and then the Variable cell, both compared as
        /// strings, with the sign flipped for descending order.
        /// </summary>
        private class ResultTypePropertyComparer : IComparer
        {
            /// <summary>
            /// Stores the direction as a multiplier: -1 for Descending, 1 for anything else,
            /// including None.
            /// </summary>
            public ResultTypePropertyComparer(SortOrder sortOrder)
            {
                _sortOrderModifier = sortOrder == SortOrder.Descending ? -1 : 1;
            }

            /// <summary>
            /// Static, so each new comparer overwrites the multiplier that every instance reads.
            /// </summary>
            private static int _sortOrderModifier = 1;

            /// <summary>
            /// Example: rows (Before, A) and (Before, B) tie on cell 0, so cell 1 decides and gives
            /// -1 ascending, 1 descending. Both cells must hold non-null values, since ToString is
            /// called on them.
            /// </summary>
            public int Compare(Object x, Object y)
            {
                var rowOne = (DataGridViewRow)x;
                var rowTwo = (DataGridViewRow)y;
                int result = string.Compare(rowOne.Cells[0].Value.ToString(), rowTwo.Cells[0].Value.ToString());
                if (result == 0)
                {
                    result = string.Compare(rowOne.Cells[1].Value.ToString(), rowTwo.Cells[1].Value.ToString());
                }
                return result * _sortOrderModifier;
            }
        }

        private TreatmentUnit _treatmentUnit;
        private List<Result> _results;
		private Project _project;

        private TreatmentManager _treatmentManager;
        private ToolStripItem[] _mainMenuItems;

        /// <summary>
        /// Initializes a new instance of the TablePanel class.
        /// This constructor is used by the Designer and should not be used by the programmer.        
        /// </summary>
        private TablePanel()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

			// Subscribing here and reading the current project at once means _project is set
			// before the public constructor calls ReloadData.
			_projectService = BaseLayer.Services.Service<IProjectService>.Get();
            _projectService.ActiveProjectChanged += new EventHandler(_projectService_ActiveProjectChanged);

            SetProject((Project) _projectService.ActiveProject);

            // Snapshot of the menu strip's items for GetMainMenuItems; the array keeps listing
            // them even if another strip takes ownership of them, since an item can belong to only
            // one strip.
            _mainMenuItems = new ToolStripItem[menuStrip1.Items.Count];
            menuStrip1.Items.CopyTo(_mainMenuItems, 0);

			// Loads the column handlers so LoadData has them when the public constructor calls
			// ReloadData.
			LoadStateFromStorage();
        }

        /// <summary>
        /// Runs the private constructor first so the project and columns are ready, then attaches
        /// to the treatment manager and fills the grid from its current unit.
        /// </summary>
        public TablePanel(TreatmentManager treatmentManager)
			: this()
		{
            _treatmentManager = treatmentManager;
            _treatmentManager.TreatmentUnitChanged += manager_TreatmentUnitChanged;
            ReloadData();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaching both handlers stops the service and manager from calling this panel after
            // disposal; the manager is null when only the private constructor ran.
            _projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
            if (_treatmentManager != null)
            {
                _treatmentManager.TreatmentUnitChanged -= manager_TreatmentUnitChanged;
                _treatmentManager = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TablePanel));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.selectColumnsToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
			this._helpToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.selectVariablesToShowInTableToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.copyTableToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.tableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectVariablesToShowInTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.toolStrip1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectColumnsToolStripButton,
            this.copyToolStripButton,
            this._helpToolStripButton});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// selectColumnsToolStripButton
			// 
			this.selectColumnsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.selectColumnsToolStripButton.Image = global::Teldevex.Galrivik.ApplicationLayer.StandVis.Properties.Resources.table_preferences;
			resources.ApplyResources(this.selectColumnsToolStripButton, "selectColumnsToolStripButton");
			this.selectColumnsToolStripButton.Name = "selectColumnsToolStripButton";
			this.selectColumnsToolStripButton.Click += new System.EventHandler(this.btnColumns_Click);
			// 
			// copyToolStripButton
			// 
			this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.copyToolStripButton.Image = global::Teldevex.Galrivik.ApplicationLayer.StandVis.Properties.Resources.copy;
			resources.ApplyResources(this.copyToolStripButton, "copyToolStripButton");
			this.copyToolStripButton.Name = "copyToolStripButton";
			this.copyToolStripButton.Click += new System.EventHandler(this.itmCopy_Click);
			// 
			// _helpToolStripButton
			// 
			this._helpToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._helpToolStripButton.Image = global::Teldevex.Galrivik.ApplicationLayer.StandVis.Properties.Resources.help2;
			resources.ApplyResources(this._helpToolStripButton, "_helpToolStripButton");
			this._helpToolStripButton.Name = "_helpToolStripButton";
			this._helpToolStripButton.Click += new System.EventHandler(this._helpToolStripButton_Click);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectVariablesToShowInTableToolStripMenuItem1,
            this.copyTableToolStripMenuItem1});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Opened += new System.EventHandler(this.contextMenuStrip1_Opened);
			// 
			// selectVariablesToShowInTableToolStripMenuItem1
			// 
			this.selectVariablesToShowInTableToolStripMenuItem1.Image = global::Teldevex.Galrivik.ApplicationLayer.StandVis.Properties.Resources.table_preferences;
			this.selectVariablesToShowInTableToolStripMenuItem1.Name = "selectVariablesToShowInTableToolStripMenuItem1";
			resources.ApplyResources(this.selectVariablesToShowInTableToolStripMenuItem1, "selectVariablesToShowInTableToolStripMenuItem1");
			this.selectVariablesToShowInTableToolStripMenuItem1.Click += new System.EventHandler(this.btnColumns_Click);
			// 
			// copyTableToolStripMenuItem1
			// 
			this.copyTableToolStripMenuItem1.Image = global::Teldevex.Galrivik.ApplicationLayer.StandVis.Properties.Resources.copy;
			this.copyTableToolStripMenuItem1.Name = "copyTableToolStripMenuItem1";
			resources.ApplyResources(this.copyTableToolStripMenuItem1, "copyTableToolStripMenuItem1");
			this.copyTableToolStripMenuItem1.Click += new System.EventHandler(this.itmCopy_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tableToolStripMenuItem});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// tableToolStripMenuItem
			// 
			this.tableToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectVariablesToShowInTableToolStripMenuItem,
            this.copyTableToolStripMenuItem});
			this.tableToolStripMenuItem.Name = "tableToolStripMenuItem";
			resources.ApplyResources(this.tableToolStripMenuItem, "tableToolStripMenuItem");
			// 
			// selectVariablesToShowInTableToolStripMenuItem
			// 
			this.selectVariablesToShowInTableToolStripMenuItem.Image = global::Teldevex.Galrivik.ApplicationLayer.StandVis.Properties.Resources.table_preferences;
			this.selectVariablesToShowInTableToolStripMenuItem.Name = "selectVariablesToShowInTableToolStripMenuItem";
			resources.ApplyResources(this.selectVariablesToShowInTableToolStripMenuItem, "selectVariablesToShowInTableToolStripMenuItem");
			this.selectVariablesToShowInTableToolStripMenuItem.Click += new System.EventHandler(this.btnColumns_Click);
			// 
			// copyTableToolStripMenuItem
			// 
			this.copyTableToolStripMenuItem.Image = global::Teldevex.Galrivik.ApplicationLayer.StandVis.Properties.Resources.copy;
			this.copyTableToolStripMenuItem.Name = "copyTableToolStripMenuItem";
			resources.ApplyResources(this.copyTableToolStripMenuItem, "copyTableToolStripMenuItem");
			this.copyTableToolStripMenuItem.Click += new System.EventHandler(this.itmCopy_Click);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
			this.dataGridView1.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_ColumnHeaderMouseClick);
			this.dataGridView1.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_RowHeaderMouseClick);
			// 
			// TablePanel
			// 
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Name = "TablePanel";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.TablePanel_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton copyToolStripButton;
		private System.Windows.Forms.ToolStripButton selectColumnsToolStripButton;
		private System.Windows.Forms.ToolStripButton _helpToolStripButton;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem tableToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectVariablesToShowInTableToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyTableToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem selectVariablesToShowInTableToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem copyTableToolStripMenuItem1;
		private System.Windows.Forms.DataGridView dataGridView1;

		/// <summary>
		/// Saves state information to storeage
		/// </summary>
        public override void SaveStateToStorage()
        {
        }

		/// <summary>
		/// Loads state information from storeage
		/// </summary>
        public override void LoadStateFromStorage()
        {
            // Replaces the column handler list; the next LoadData uses the new set.
            _columns = ColumnManager.LoadColumnsFromStore();
        }

        // Loads data col for col from the variable list
        // (Uses last results and treatment unit)
        public void LoadData()
		{
			// Reuses the last results. It does nothing while no treatment unit is shown.
			if (_treatmentUnit != null)
				LoadData(_results, _treatmentUnit);
		}

        /// <summary>
        /// Builds a DataTable with one row per period (or several for multi-row results) and one
        /// column per variable, transposes it and rebuilds dataGridView1 from it. The results and
        /// unit are stored first so LoadData() can repeat the build later.
        /// </summary>
        public override void LoadData(List<Result> results, TreatmentUnit t)
        {
            _results = results;
            _treatmentUnit = t;

            //Create a datatable
            DataTable table = new DataTable();

            //Add columns
            table.Columns.Add("Period", typeof(string));

            // Figure out how many multiple rows we have at each period
            var nMultiRowsPerPeriod = new int[results.Count + 1];
            // For each period, finds how many rows it needs: the largest row count of any shown
            // column whose declaring type has multiple result rows.
            for (int x = 0; x < results.Count; ++x)
            {
                var result = results[x];
                // Set once per result, not per column, so a single-row column repeats the previous
                // column's count, which never raises the maximum above what was already recorded.
                int count = 1;
                foreach (var column in _columns)
                {
                    // Only those properties that have data
                    bool shouldShow;
                    // A Before or After column counts only when the result holds data of the
                    // property's declaring type; a failed when-guard falls through to default and
                    // gives false.
                    switch (column.TreatmentUnitResultType)
                    {
                        case TreatmentUnitResultType.Before when result.ContainsBefore(column.Property.DeclaringType):
                        case TreatmentUnitResultType.After when result.ContainsAfter(column.Property.DeclaringType):
                            shouldShow = true;
                            break;
                        case TreatmentUnitResultType.Treatment:
                            shouldShow = result.ContainsTreatment(column.Property.DeclaringType);
                            break;
                        default:
                            shouldShow = false;
                            break;
                    }
                    if (!shouldShow) continue;

                    var attr = (TreatmentUnitResultAttribute)
                        Attribute.GetCustomAttribute(column.Property.DeclaringType, typeof(TreatmentUnitResultAttribute));
                    // Only types marked MultipleResultRows change the count.
                    if (attr != null && attr.MultipleResultRows)
                    {
                        if (attr.TreatmentResult)
                        {
                            var treatmentList = result.Treatment(column.Property.DeclaringType);
                            int nTreatments = 0;
                            // Counts leading non-null treatments and stops at the first null; for
                            // example [a, b, null, c] gives 2.
                            for (int i = 0; i < treatmentList.Length; ++i)
                            {
                                if (treatmentList[i] == null) break;
                                ++nTreatments;
                            }
                            count = nTreatments;
                        }
                        else
                        {
                            // Non-treatment multi-row types take the length of their Before list.
                            count = ((IList)result.Before(column.Property.DeclaringType)).Count;
                        }
                    }

                    // Remember max count
                    if (count > nMultiRowsPerPeriod[x])
                        nMultiRowsPerPeriod[x] = count;
                }
            }

            // Fix minimum 1 row per period
            for (int i = 0; i < nMultiRowsPerPeriod.Length; ++i)
                if (nMultiRowsPerPeriod[i] == 0) nMultiRowsPerPeriod[i] = 1;

            var rowColumns = new List<ColumnHandler>(); // the column behind each table row
            foreach (var column in _columns)
            {
                //We don't want the terminal values here
                if (column.Property == typeof(ValueData).GetProperty("TerminalValue")) continue;
                // AddColumnHeader may add several table columns for one handler; the loop after it
                // pads rowColumns so entry k is the handler of table column k+1, since column 0 is
                // Period. A handler adding three group columns fills three entries.
                column.AddColumnHeader(table.Columns, _project, t);
                while (rowColumns.Count < table.Columns.Count - 1) rowColumns.Add(column);
            }

            // Without a treatment unit the table keeps its columns but gets no rows, so the grid
            // lists variables with no period values.
            if (t != null)
			{
                //Add data
                for (int x = 0; x < results.Count; x++)
                {
                    var curResult = results[x];

                    for (int i = 0; i < nMultiRowsPerPeriod[x]; ++i) // Multi rows
                    {
                        var row = table.NewRow();
                        // A period with one row is labelled by its index, such as "3"; with two
                        // rows the labels are "3  [0] " and "3  [1] ". These labels become column
                        // names of the transposed table, so they must stay distinct.
                        row["Period"] = nMultiRowsPerPeriod[x] < 2 ? x.ToString() : $"{x}  [{i}] ";

                        foreach (var column in _columns)
                        {
                            if (column.Property == typeof(ValueData).GetProperty("TerminalValue")) continue;
                            // Types without the attribute get the result only in the first row of
                            // period 0; attributed types get it in each period's first row, or in
                            // every row when MultipleResultRows is set. All other cells receive
                            // null.
                            var attr = (TreatmentUnitResultAttribute)
                                Attribute.GetCustomAttribute(column.Property.DeclaringType, typeof(TreatmentUnitResultAttribute));

                            // Result attribute-class of "TreatmentUnit", "StandAfterTreatment" and "StandBeforeTreatment" gets data from the first result
                            var result = (attr == null && x == 0 && i == 0) || (attr != null && (i == 0 || attr.MultipleResultRows)) ? curResult : null;

                            column.AddColumn(result, row, _project, i);
                        }
                        table.Rows.Add(row);
                    }
                }
            }

            //Transpose datatable
            DataTable transposed = transposeDataTable(table);

            //Populate the datagridview with data
            var dw = transposed.DefaultView;

            // Widths are saved before the grid is cleared and restored at the end: new column i
            // takes the old width at min(i, last old index), so with 5 old columns, columns 5 and
            // up get old column 4's width. With at most two old columns, columns from 2 get 60;
            // with none, columns from 2 get 60 and the first two keep their defaults.
            int[] colWidth = new int[dataGridView1.Columns.Count];
            for (int i = 0; i < dataGridView1.Columns.Count; i++)
                colWidth[i] = dataGridView1.Columns[i].Width;

            // The sort direction and sorted column index are saved as well, so the sort can be
            // reapplied after the rebuild.
            var sortOder = dataGridView1.SortOrder;
            int selected = dataGridView1.Columns.IndexOf(dataGridView1.SortedColumn);
            dataGridView1.Rows.Clear();
            // Any exception from clearing the columns is ignored.
            try { dataGridView1.Columns.Clear(); } catch { }

            // Layout after this block: 0 Result type, 1 Variable, 2 Unit, then one column per
            // period label, each named by its position.
            dataGridView1.Columns.Add("0", "Result type");

			for(int i = 0; i < dw.Table.Columns.Count; i++)
			{
				// Transposed column 0 is Variable and gets no prefix; period columns are headed
				// "Period " plus their label, such as "Period 3".
				dataGridView1.Columns.Add((i+1).ToString(), (i>0?"Period ":"")+dw.Table.Columns[i].ToString());
                dataGridView1.Columns[i + 1].ToolTipText = $"Period {dw.Table.Columns[i]}";
            }

            //Insert unit attribute
            var col = new System.Windows.Forms.DataGridViewColumn();
            col.HeaderText = "Unit";
            // Inserting at index 2 shifts every period column right by one; each row's cells are
            // shifted the same way below.
            dataGridView1.Columns.Insert(2, col);

            foreach (DataRow dr in dw.Table.Rows)
            {
                DataGridViewRow tr = new DataGridViewRow();
                // Empty Result type cell, filled in by the tooltip loop.
                int cell = tr.Cells.Add(new System.Windows.Forms.DataGridViewTextBoxCell());
                tr.Cells[cell].Value = "";
                for (int i = 0; i < dw.Table.Columns.Count; i++)
				{
                    cell = tr.Cells.Add(new System.Windows.Forms.DataGridViewTextBoxCell());
                    tr.Cells[cell].Value = dr[i].ToString();
				}
                // Matches the Unit column inserted above so each cell stays under its header.
                tr.Cells.Insert(2, new System.Windows.Forms.DataGridViewTextBoxCell());
                tr.Cells[2].Value = "";
                dataGridView1.Rows.Add(tr);
            }

            //Freeze columns
            dataGridView1.Columns[0].Frozen = true;
            // Result type and Variable stay visible while the period columns scroll.
            dataGridView1.Columns[1].Frozen = true;

            //Tooltips
            int rowNo = 0;
            // Rows follow rowColumns: terminal values have no row, species class data one per group.
            for (int i = 0; i < rowColumns.Count; i++)
            { 
                // rowNo and i advance together, so row i takes its labels from the handler behind
                // table column i+1; this relies on transposeDataTable keeping column order.
                ColumnHandler column = rowColumns[i];

                var standRegisterColumnAlias =
                    (StandRegisterColumnAliasAttribute)Attribute.GetCustomAttribute(column.Property, typeof(StandRegisterColumnAliasAttribute));
                // Reads t's alias table, so this loop needs a treatment unit whenever rowColumns
                // has entries.
                string alias = t.StandRegisterColumnAlias.GetAlias(standRegisterColumnAlias);

                var descriptionAttribute =
                    (DescriptionAttribute)Attribute.GetCustomAttribute(column.Property, typeof(DescriptionAttribute));
                string desc = descriptionAttribute == null ? "" : descriptionAttribute.Description;

                var unitAttribute =
                    (UnitAttribute)Attribute.GetCustomAttribute(column.Property, typeof(UnitAttribute));
                // The unit appears in parentheses in the tooltip and bare in the Unit cell.
                string unit = unitAttribute == null ? "" : $"({unitAttribute.Description})";

                if (descriptionAttribute != null || unitAttribute != null || !string.IsNullOrEmpty(alias))
                {
                    // Parts are joined with spaces even when empty; no alias, description Height
                    // and unit m give " Height (m)".
                    dataGridView1.Rows[rowNo].Cells[1].ToolTipText =
                        string.Join(" ", alias, desc, unit);
                }

                //Cell 0-1 Result type/Variable
                dataGridView1.Rows[rowNo].Cells[0].Value = column.ResultTypeName;
                // Cell 1 holds the DataTable column name; only when it equals the handler's
                // FullName is it replaced by the shorter Name.
                if ((string)dataGridView1.Rows[rowNo].Cells[1].Value == column.FullName) // species class rows keep their group name
                    dataGridView1.Rows[rowNo].Cells[1].Value = column.Name;

                //Cell 2 is found by "InsertColumn(2..."-> "Unit".

                dataGridView1.Rows[rowNo].Cells[2].Value = unitAttribute == null ? "" : unitAttribute.Description;
				
				++rowNo;
            }

            //  Restore the column we sorted on (or first column otherwise)
            selected = selected >= 0 && selected < dataGridView1.Columns.Count ? selected : 0;
            // A sorted-column index that is missing or out of range becomes 0. Column 0 uses
            // ResultTypePropertyComparer with the remembered direction; any other column is
            // re-sorted by the grid in its previous direction.
            if (selected == 0) // Always use our specialized sorting when first column header is selected
                sortOnFirstColumn(_lastSortOrderFirstCol);
            else
                dataGridView1.Sort(dataGridView1.Columns[selected], sortOder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);

            //  Restore column widths
            if (colWidth.Length > 0)
                for (int i = 0; i < dataGridView1.Columns.Count; i++)
                    dataGridView1.Columns[i].Width = i > 1 && colWidth.Length <= 2 ? 60 : colWidth[Math.Min(i, colWidth.Length - 1)];
            else
                for (int i = 2; i < dataGridView1.Columns.Count; i++)
                    dataGridView1.Columns[i].Width = 60;
        }

        // transposes data table
        private DataTable transposeDataTable(DataTable table)
        {
            // Swaps rows and columns: a table with Period rows "0" and "1" and columns Period, H,
            // D becomes columns Variable, 0, 1 with rows H and D. The Period column itself is
            // dropped.
            DataTable result = new DataTable();
            result.Columns.Add("Variable");

            for (int i = 0; i < table.Rows.Count; i++)
                result.Columns.Add(table.Rows[i]["Period"].ToString());

            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ColumnName == "Period") continue;
                DataRow row1 = result.NewRow();
                row1[0] = table.Columns[i].ToString();
                // Index j is offset by one because column 0 of the result holds the variable name.
                for (int j = 1; j <= table.Rows.Count; j++)
                    row1[j] = table.Rows[j-1][i];
                result.Rows.Add(row1);
            }

            return result;
        }
        

        /// <summary>
        /// Opens the column chooser through the environment's command manager; any exception is
        /// shown in an ErrorDialog instead of propagating.
        /// </summary>
        private void btnColumns_Click(object sender, EventArgs e)
        {
            Focus();
            try
            {
                var env = Service<IEnvironmentService>.Get();
                env.CommandManager.ExecuteCommand(new OpenTableColumnsFormCommand(this));
            }
            catch (Exception ex)
            {
                (new ErrorDialog(ex)).ShowDialog();
            }
        }

        /// <summary>
        /// Outside the designer, reloads the column handlers, replacing the list the constructor
        /// loaded.
        /// </summary>
        private void TablePanel_Load(object sender, EventArgs e)
        {
			if (!DesignMode)
			{
                _columns = ColumnManager.LoadColumnsFromStore();
			}
        }

        /// <summary>
        /// Copies the whole grid as tab-separated text: a header line, then one line per row,
        /// including the Unit column.
        /// </summary>
        private void itmCopy_Click(object sender, EventArgs e)
        {
            Focus();

            bool firstCol = true;
            var clip = new StringBuilder();
            foreach (DataGridViewColumn col in dataGridView1.Columns)
            {
                if (firstCol)
                    firstCol = false;
                else
                    clip.Append("\t");
                clip.Append(col.HeaderText);
            }
            clip.AppendLine();

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                firstCol = true;
                for (int i = 0; i < dataGridView1.Columns.Count; ++i)
                {
                    if (firstCol)
                        firstCol = false;
                    else
                        clip.Append("\t");
                    // A null cell value appends nothing, leaving an empty field between tabs.
                    clip.Append(row.Cells[i].Value);
                }
                clip.AppendLine();
            }

            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(clip.ToString(), true);
        }

		public override void ReloadData()
		{
            // Nothing is loaded until both a treatment unit and a project exist, and a missing
            // unit or project leaves the grid empty. Otherwise LoadData clears it after saving the
            // widths and sort state, so a reload keeps them.
            _treatmentUnit = _treatmentManager.TreatmentUnit;
            if (_treatmentUnit != null && _project != null)
            {
                // Copies the unit's results for the manager's expected result types; a null copy
                // leaves the grid as it was.
                _results = _treatmentManager.TreatmentUnit.CopyResults(_treatmentManager.GetExpectedResultTypes());
                if (_results != null)
                    LoadData();
            }
            else
            {
                dataGridView1.Rows.Clear();
                dataGridView1.Columns.Clear();
            }
		}

		/// <summary>
		/// The project is set before reloading because ReloadData shows nothing while _project is
		/// null.
		/// </summary>
		private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
		{
			SetProject((Project)_projectService.ActiveProject);
            ReloadData();
		}

		private void SetProject(Project project)
		{
            this._project = project;
		}

        private void _helpToolStripButton_Click(object sender, EventArgs e)
        {
            this.Focus();
            GalrivikHelp.ShowHelp(this, "Table_Window");
        }

        #region IControlMenu Members

        /// <summary>
        /// Returns the constructor's snapshot of the main menu items, not the live collection.
        /// </summary>
        public ToolStripItem[] GetMainMenuItems()
        {
            return _mainMenuItems;
        }

        #endregion

		private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            Focus();
        }

        private void contextMenuStrip1_Opened(object sender, EventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Every header click clears the first column's glyph; only a click on column 0 flips the
        /// remembered direction and applies the custom sort, so the first click sorts Descending
        /// because the field starts Ascending. For other columns this handler does nothing more.
        /// </summary>
        private void dataGridView1_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            Focus();
            dataGridView1.Columns[0].HeaderCell.SortGlyphDirection = SortOrder.None;
            if (e.ColumnIndex != 0) return;
            _lastSortOrderFirstCol = _lastSortOrderFirstCol == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            sortOnFirstColumn(_lastSortOrderFirstCol);
        }

        private void sortOnFirstColumn(SortOrder sortOrder)
        {
            // With one row or none nothing is sorted and the glyph stays cleared.
            if (dataGridView1.Rows.Count > 1)
            {
                dataGridView1.Sort(new ResultTypePropertyComparer(sortOrder));
                dataGridView1.Columns[0].HeaderCell.SortGlyphDirection = sortOrder;
            }
        }

        private void dataGridView1_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            Focus();
        }
    }
}
