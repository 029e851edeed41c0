/*
 * Dialog for choosing table columns from a result tree. On load it adds SiteData and
 * StandObjectData to the tree and checks the properties of the stored columns. OK rebuilds the
 * shared ColumnManager list from the tree selection for every result type and saves it. Cancel and
 * clear leave the list untouched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass;
using Teldevex.Galrivik.DomainLayer.Forest.UI;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.BaseLayer.Reflection;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Table
{
	public class SelectTableColumnsForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel panel1;
		private ResultControl resultControl1;
		private Button btnCancel;
		private Button _clearSelectionButton;
		private System.Windows.Forms.Button btnOk;

		public SelectTableColumnsForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (SelectTableColumnsForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this._clearSelectionButton = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.resultControl1 = new Teldevex.Galrivik.DomainLayer.Forest.UI.ResultControl();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._clearSelectionButton);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnOk);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// _clearSelectionButton
			// 
			resources.ApplyResources(this._clearSelectionButton, "_clearSelectionButton");
			this._clearSelectionButton.Name = "_clearSelectionButton";
			this._clearSelectionButton.UseVisualStyleBackColor = true;
			this._clearSelectionButton.Click += new System.EventHandler(this._clearSelectionButton_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.Name = "btnOk";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// resultControl1
			// 
			resources.ApplyResources(this.resultControl1, "resultControl1");
			this.resultControl1.Mode = Teldevex.Galrivik.DomainLayer.Forest.UI.ResultControl.SelectionMode.Full;
			this.resultControl1.Name = "resultControl1";
			this.resultControl1.ShowAfterResults = true;
			this.resultControl1.ShowOnlyGeneratedResults = false;
			this.resultControl1.Types = Teldevex.Galrivik.DomainLayer.Forest.UI.ResultControl.SelectionTypes.SiteData;
			// 
			// SelectTableColumnsForm
			// 
			this.AcceptButton = this.btnOk;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.ControlBox = false;
			this.Controls.Add(this.resultControl1);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectTableColumnsForm";
			this.Load += new System.EventHandler(this.SelectTableColumnsForm_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SelectTableColumnsForm_Load( object sender, EventArgs e )
		{
			resultControl1.LoadTree();
			resultControl1.AddType(typeof(SiteData));
			resultControl1.AddType(typeof(StandObjectData));
			List<ColumnHandler> cols = ColumnManager.LoadColumnsFromStore();

			foreach ( ColumnHandler col in cols )
			{
				resultControl1.CheckProperty( col.Property, col.TreatmentUnitResultType, col.Species, false );
			}

			resultControl1.CollapseAll();
		}

		private void btnOk_Click( object sender, EventArgs e )
		{
			// The shared list is cleared in place so SaveColumnsToStore writes exactly the new
			// selection.
			List<ColumnHandler> cols = ColumnManager.LoadColumnsFromStore();

			cols.Clear();

			// Each result type is queried separately, so a property checked under both Before and
			// After yields two columns.
			foreach ( int trValue in Enum.GetValues( typeof( TreatmentUnitResultType ) ) )
			{
				Dictionary<PropertyInfo, List<SpeciesGroupCode>> selected = resultControl1.GetSelectedProperties( (TreatmentUnitResultType)trValue );
				foreach ( PropertyInfo prop in selected.Keys )
				{
					List<SpeciesGroupCode> speciesList = selected[ prop ];
					// A null list marks a plain property; otherwise one column is made per
					// selected species.
					if ( speciesList == null )
						cols.Add( new ColumnHandler( prop, null, (TreatmentUnitResultType)trValue ) );
					else
						foreach ( SpeciesGroupCode species in speciesList )
							cols.Add( new ColumnHandler( prop, species, (TreatmentUnitResultType)trValue ) );
				}
			}

			ColumnManager.SaveColumnsToStore();

			DialogResult = DialogResult.OK;
			Close();
		}

		private void btnCancel_Click( object sender, EventArgs e )
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void _clearSelectionButton_Click( object sender, EventArgs e )
		{
			// Only unchecks the tree; the stored columns change only on OK.
			resultControl1.UncheckAllNodes();
		}
	}
}
