/*
 * Hosts a diagram manager control that lists the diagrams of the active project and opens the
 * chosen ones as tab pages in a tabbed group supplied by the caller. The constructor binds the
 * control to the project service's active project and binds it again each time that project
 * changes. The view request handler, hooked up on form load, turns each selected diagram into a
 * DiagramControl page titled from the diagram's name or header. The project service subscription
 * is removed again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Galrivik.BaseLayer.GalrivikForms;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.BaseLayer.Services;
using Teldevex.Galrivik.BaseLayer.UICommands;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.DomainLayer.Diagram;
using Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Galrivik.DomainLayer.Diagram.UI;
using Teldevex.Galrivik.DomainLayer.ProjectHandling.UI;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;




namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram
{
public class DiagramSelection : Teldevex.Galrivik.BaseLayer.GalrivikForms.GalrivikForm
{
	private Teldevex.Galrivik.DomainLayer.ProjectHandling.Project _project;
	private Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling.TreatmentManager _treatmentManager;
	private Crownwood.DotNetMagic.Controls.TabbedGroups _tabbedGroups;
	private Teldevex.Galrivik.BaseLayer.Projects.IProjectService _projectService;
	private System.ComponentModel.IContainer components;


	private Teldevex.Galrivik.DomainLayer.Diagram.UI.DiagramManagerControl diagramManagerControl1;


	public DiagramSelection(Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling.TreatmentManager treatmentManager, Crownwood.DotNetMagic.Controls.TabbedGroups tabbedGroups)
	{
		this.InitializeComponent();

		_treatmentManager = treatmentManager;

		_tabbedGroups = tabbedGroups;

		diagramManagerControl1.SetProjectAnalysisAreaValidationMethod(Teldevex.Galrivik.DomainLayer.ProjectHandling.ProjectStatusHandler.ProjectHasTreatmentUnit);

		_projectService = Teldevex.Galrivik.BaseLayer.Services.Service<Teldevex.Galrivik.BaseLayer.Projects.IProjectService>.Get();
		// The handler is removed in Dispose; without that the service would keep a reference to
		// this form and keep calling SetProject on it after disposal.
		_projectService.ActiveProjectChanged += new System.EventHandler(this._projectService_ActiveProjectChanged);


		//set project
		SetProject((Teldevex.Galrivik.DomainLayer.ProjectHandling.Project)_projectService.ActiveProject);

	}


	private void DiagramSelection_Load(object sender, System.EventArgs e)
	{
		// Subscribed here rather than in the constructor, so view requests are handled only once
		// the form has loaded.
		diagramManagerControl1.ViewDiagram += new DiagramManagerControl.ViewDiagramEventHandler(this.diagramManagerControl1_ViewDiagram);
	}

	private void diagramManagerControl1_ViewDiagram(object sender, DiagramManagerControlEventArgs e)
	{
		this.addDiagramPages(e.SelectedDiagrams);
		// Clears the check marks after the pages are opened, so the next view request starts from
		// an empty selection.
		diagramManagerControl1.UncheckSelectedDiagrams();
	}


	private void addDiagramPages(System.Collections.Generic.List<Teldevex.Galrivik.DomainLayer.Diagram.IDiagram> diagrams)
	{
		foreach (IDiagram d in diagrams)
		{
			// A new DiagramControl is built per diagram with the project current at this moment;
			// the anonymous method returns this iteration's control because c is declared inside
			// the loop body.
			DiagramControl c = new DiagramControl(this._project, _treatmentManager, d);
			string pageTitle = generateTitleForDiagramTab(d);
			Teldevex.Galrivik.BaseLayer.CommandHandling.ICommand cmd = new Teldevex.Galrivik.BaseLayer.UICommands.OpenTabPageCommand(this._tabbedGroups, pageTitle, new Teldevex.Galrivik.BaseLayer.UICommands.GetControl(delegate { return c; }), true, true);
			cmd.Do();
		}

	}



	private string generateTitleForDiagramTab(Teldevex.Galrivik.DomainLayer.Diagram.IDiagram diagram)
	{
		List<Teldevex.Galrivik.DomainLayer.Diagram.IDiagram> diagrams = new List<IDiagram>();
		diagrams.Add(diagram);
		return generateTitleForDiagramTab(diagrams);
	}



	private string generateTitleForDiagramTab(System.Collections.Generic.List<Teldevex.Galrivik.DomainLayer.Diagram.IDiagram> diagrams)
	{

		if (diagrams.Count == 0)
		{
			return "";
		}

		String title;

		if (diagrams.Count == 1)
		{
			title = diagrams[0].Name != null ? diagrams[0].Name : diagrams[0].Header;
		}
		else
		{
			// With several diagrams the first one's name is used, or else its header up to the
			// first comma, e.g. header "Volume, period 2" gives "Volume".
			title = diagrams[0].Name != null ? diagrams[0].Name : diagrams[0].Header.Substring(0, diagrams[0].Header.IndexOf(","));
		}


		// An empty name or header falls back to the placeholder text.
		title = title.Length == 0 ? "{diagram}" : title;

		return title;


	}


	private void _projectService_ActiveProjectChanged(object sender, System.EventArgs e)
	{
		this.SetProject((Teldevex.Galrivik.DomainLayer.ProjectHandling.Project)_projectService.ActiveProject);
	}



	private void SetProject(Teldevex.Galrivik.DomainLayer.ProjectHandling.Project project)
	{
		_project = project;

		// The control is rebound and its diagram list reloaded whenever the project changes,
		// including when the constructor sets the initial project.
		this.diagramManagerControl1.SetProject(_project);
		this.diagramManagerControl1.LoadDiagrams(false);
	}





	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Removing a new delegate for the same method and target detaches the handler added in
			// the constructor.
			_projectService.ActiveProjectChanged -= new System.EventHandler(this._projectService_ActiveProjectChanged);
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagramSelection));
		this.diagramManagerControl1 = new Teldevex.Galrivik.DomainLayer.Diagram.UI.DiagramManagerControl();
		this.SuspendLayout();
		// 
		// diagramManagerControl1
		// 
		resources.ApplyResources(this.diagramManagerControl1, "diagramManagerControl1");
		this.diagramManagerControl1.Name = "diagramManagerControl1";
		// 
		// DiagramSelection
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.diagramManagerControl1);
		this.Name = "DiagramSelection";
		this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
		this.Load += new System.EventHandler(this.DiagramSelection_Load);
		this.ResumeLayout(false);
	}
}

}
