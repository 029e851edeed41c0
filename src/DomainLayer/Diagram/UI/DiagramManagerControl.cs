using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;
using Teldevex.Galrivik.BaseLayer.Services;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;

namespace Teldevex.Galrivik.DomainLayer.Diagram.UI
{
	/// <summary>
	/// Checked list of the project's diagrams with a View button that raises ViewDiagram with the
	/// checked ones.
	/// </summary>
	public class DiagramManagerControl : UserControl
	{
		/// <summary>
		/// Handles a request to view diagrams.
		/// </summary>
		public delegate void ViewDiagramEventHandler(object sender, DiagramManagerControlEventArgs e);

		/// <summary>
		/// Raised by the View button with the checked diagrams.
		/// </summary>
		public event ViewDiagramEventHandler ViewDiagram;

		private Label lblManagerName;
		private CheckedListBox clbDiagrams;
		private Button btnView;
		private Label lblMessage;

		private Project _project;
		private Predicate<Project> _validationMethod;
		private List<IDiagram> _diagrams = new List<IDiagram>();

		/// <summary>
		/// Creates the control; the label shows the diagram manager's name when one is registered.
		/// </summary>
		public DiagramManagerControl()
		{
			InitializeComponent();
			DiagramManager manager = Service<DiagramManager>.Get();
			lblManagerName.Text = manager != null ? manager.Name : "";
		}

		/// <summary>
		/// Sets the project whose diagrams are listed by LoadDiagrams.
		/// </summary>
		public void SetProject(Project project)
		{
			_project = project;
		}

		/// <summary>
		/// Refills the list with the project's diagrams; with <paramref name="checkAll"/> every
		/// entry is checked.
		/// </summary>
		public void LoadDiagrams(bool checkAll)
		{
			clbDiagrams.Items.Clear();
			lblMessage.Text = "";
			DiagramManager manager = Service<DiagramManager>.Get();
			_diagrams = manager != null ? manager.GetDiagrams(_project) : new List<IDiagram>();
			foreach (IDiagram diagram in _diagrams)
			{
				clbDiagrams.Items.Add(diagram.Name != null ? diagram.Name : diagram.Header, checkAll);
			}
		}

		/// <summary>
		/// Sets the check the project must pass before diagrams are viewed.
		/// </summary>
		public void SetProjectAnalysisAreaValidationMethod(Predicate<Project> method)
		{
			_validationMethod = method;
		}

		/// <summary>
		/// Unchecks every checked entry.
		/// </summary>
		public void UncheckSelectedDiagrams()
		{
			for (int i = 0; i < clbDiagrams.Items.Count; i++)
			{
				clbDiagrams.SetItemChecked(i, false);
			}
		}

		private void btnView_Click(object sender, EventArgs e)
		{
			if (_validationMethod != null && !_validationMethod(_project))
			{
				lblMessage.Text = "Diagrams need a project with a treatment unit.";
				return;
			}

			List<IDiagram> selected = new List<IDiagram>();
			foreach (int index in clbDiagrams.CheckedIndices)
			{
				selected.Add(_diagrams[index]);
			}
			if (selected.Count == 0)
			{
				lblMessage.Text = "Check the diagrams to view.";
				return;
			}

			lblMessage.Text = "";
			try
			{
				if (ViewDiagram != null)
					ViewDiagram(this, new DiagramManagerControlEventArgs(selected));
			}
			catch (GalrivikConfigurationErrorException ex)
			{
				// A diagram its configuration cannot draw opens no page: the error says why.
				lblMessage.Text = ex.Message;
			}
		}

		private void InitializeComponent()
		{
			this.lblManagerName = new System.Windows.Forms.Label();
			this.clbDiagrams = new System.Windows.Forms.CheckedListBox();
			this.btnView = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblManagerName
			// 
			this.lblManagerName.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblManagerName.Name = "lblManagerName";
			this.lblManagerName.Size = new System.Drawing.Size(250, 20);
			this.lblManagerName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// clbDiagrams
			// 
			this.clbDiagrams.CheckOnClick = true;
			this.clbDiagrams.Dock = System.Windows.Forms.DockStyle.Fill;
			this.clbDiagrams.IntegralHeight = false;
			this.clbDiagrams.Name = "clbDiagrams";
			this.clbDiagrams.TabIndex = 0;
			// 
			// btnView
			// 
			this.btnView.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.btnView.Name = "btnView";
			this.btnView.Size = new System.Drawing.Size(250, 25);
			this.btnView.TabIndex = 1;
			this.btnView.Text = "View";
			this.btnView.Click += new System.EventHandler(this.btnView_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(250, 30);
			// 
			// DiagramManagerControl
			// 
			// Docking runs from the last added control: the message label sits at the very bottom,
			// the button above it, the name label at the top and the list fills the rest.
			this.Controls.Add(this.clbDiagrams);
			this.Controls.Add(this.lblManagerName);
			this.Controls.Add(this.btnView);
			this.Controls.Add(this.lblMessage);
			this.Name = "DiagramManagerControl";
			this.Size = new System.Drawing.Size(250, 300);
			this.ResumeLayout(false);
		}
	}
}
