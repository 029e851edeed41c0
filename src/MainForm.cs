/*
 * Builds the main window's menus and tab host, then ties the window to the project service: on
 * every active project change it puts the project's first treatment unit into one shared
 * TreatmentManager and rebuilds the VisualForest laid out from that unit. The table page and the
 * diagram selection are handed that same manager, and the tree list command gets the current
 * project, unit and forest. Menu commands go through the environment's command manager, and any
 * exception they throw is shown in an ErrorDialog. Dispose unsubscribes from the service, so a
 * closed window no longer follows project changes.
 */
using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram;
using Teldevex.Galrivik.ApplicationLayer.StandVis.Properties;
using Teldevex.Galrivik.ApplicationLayer.StandVis.Table;
using Teldevex.Galrivik.BaseLayer.CommandHandling;
using Teldevex.Galrivik.BaseLayer.EnvironmentHandling;
using Teldevex.Galrivik.BaseLayer.GalrivikForms;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.BaseLayer.Services;
using Teldevex.Galrivik.BaseLayer.UICommands;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.DomainLayer.ProjectHandling.UI;
using Teldevex.Galrivik.DomainLayer.StandVis;
using Teldevex.Galrivik.DomainLayer.StandVis.TreatmentHandling;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis
{
	/// <summary>
	/// The main window: the table and diagram pages of the active project's first treatment unit.
	/// </summary>
	public class MainForm : Form
	{
		private readonly TreatmentManager _treatmentManager = new TreatmentManager();
		private readonly IProjectService _projectService;
		private VisualForest _visualForest;
		private TabbedGroups tabbedGroups;
		private MenuStrip menuStrip;

		public MainForm()
		{
			InitializeComponent();

			_projectService = Service<IProjectService>.Get();
			// The window subscribes before the first followProject, so a project opened later is
			// followed too, while the call itself picks up a project already active at start.
			_projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
			followProject();

			openTablePage();
		}

		private void InitializeComponent()
		{
			tabbedGroups = new TabbedGroups();
			menuStrip = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&Open project...", null, openProject_Click);
			file.DropDownItems.Add("&Save tree list...", null, saveTreeList_Click);
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			ToolStripMenuItem view = new ToolStripMenuItem("&View");
			view.DropDownItems.Add("&Table", null, delegate { openTablePage(); });
			view.DropDownItems.Add("&Diagrams...", null, diagrams_Click);
			menuStrip.Items.AddRange(new ToolStripItem[] { file, view });

			tabbedGroups.Dock = DockStyle.Fill;
			Controls.Add(tabbedGroups);
			Controls.Add(menuStrip);
			MainMenuStrip = menuStrip;
			ClientSize = new System.Drawing.Size(900, 600);
			Text = Application.ProductName;
		}

		/// <summary>
		/// Stands for drawing a frame of the 3D stand view, which this program does not hold:
		/// there is nothing to draw.
		/// </summary>
		public void Render()
		{
		}

		/// <summary>
		/// Shows the active project's first treatment unit, or none.
		/// </summary>
		private void followProject()
		{
			Project project = (Project)_projectService.ActiveProject;
			_treatmentManager.TreatmentUnit = ProjectStatusHandler.ProjectHasTreatmentUnit(project) ? project.TreatmentUnits[0] : null;
			// The layout is seeded by the unit, so rebuilding it for the same unit gives the same
			// positions.
			_visualForest = _treatmentManager.TreatmentUnit == null ? null : new VisualForest(_treatmentManager.TreatmentUnit);
		}

		private void openTablePage()
		{
			GetControl getControl = delegate
			{
				TablePanel panel = new TablePanel(_treatmentManager);
				// The items leave the panel's hidden strip first: Mono does not move them on Add.
				foreach (ToolStripItem item in panel.GetMainMenuItems())
				{
					item.Owner.Items.Remove(item);
					menuStrip.Items.Add(item);
				}
				return panel;
			};
			new OpenTabPageCommand(tabbedGroups, Resources.TablePageName, getControl, true, false).Do();
		}

		private void runCommand(Func<ICommand> createCommand)
		{
			try
			{
				// createCommand runs inside the try, so an exception thrown while the command is
				// being built, such as an argument check, also reaches the ErrorDialog.
				Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(createCommand());
			}
			catch (Exception ex)
			{
				(new ErrorDialog(ex)).ShowDialog();
			}
		}

		private void openProject_Click(object sender, EventArgs e)
		{
			runCommand(() => new OpenProjectCommand(null, this));
		}

		private void saveTreeList_Click(object sender, EventArgs e)
		{
			runCommand(() => new SaveTreeListToFileCommand((Project)_projectService.ActiveProject, _treatmentManager.TreatmentUnit, _visualForest));
		}

		private void diagrams_Click(object sender, EventArgs e)
		{
			new DiagramSelection(_treatmentManager, tabbedGroups).Show(this);
		}

		private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
		{
			followProject();
		}

		protected override void Dispose(bool disposing)
		{
			_projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
			base.Dispose(disposing);
		}
	}
}
