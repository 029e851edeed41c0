using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis
{
	/// <summary>
	/// Base control for table and diagram views. The virtual members do nothing here; subclasses
	/// override what they need.
	/// </summary>
	public class TableAndDiagramControl : UserControl
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// TableAndDiagramControl
			// 
			this.Name = "TableAndDiagramControl";
			this.ResumeLayout(false);

		}
		#endregion

		public TableAndDiagramControl()
		{
			InitializeComponent();
		}

		public virtual void LoadStateFromStorage()
		{
		}


		public virtual void SaveStateToStorage()
		{
		}

		/// <summary>
		/// Receives the results and the treatment unit they belong to.
		/// </summary>
		public virtual void LoadData(System.Collections.Generic.List<Teldevex.Galrivik.DomainLayer.Forest.Result> results, Teldevex.Galrivik.DomainLayer.Forest.TreatmentUnit t)
		{
		}

		/// <summary>
		/// Handler for subclasses to attach to a treatment manager; it reloads data with the new
		/// unit's results.
		/// </summary>
		protected void manager_TreatmentUnitChanged(object sender, Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling.TreatmentManager.TreatmentUnitEventArgs e) 
		{
			LoadData(e.Results,e.TreatmentUnit);
		}


		public virtual void ReloadData() 
		{
		}


	}
}
