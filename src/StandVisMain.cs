/*
 * Starts the application by loading control tables and services, setting which services new
 * projects include, and opening a project file named on the command line if one exists. It then
 * runs the main form in a manual render loop. After the form closes it saves the configuration and
 * deactivates the services.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Teldevex.Galrivik.BaseLayer.Services;
using Teldevex.Galrivik.BaseLayer.EnvironmentHandling;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.BaseLayer.GalrivikForms;
using Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass;
using Teldevex.Galrivik.DomainLayer.Applications;
using Teldevex.Galrivik.DomainLayer.ResultHandling;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis
{
	/// <summary>
	/// Entry point of the application.
	/// </summary>
	public static class StandVisMain
	{


		[STAThread]
		private static void Main(string[] args)
		{
			#region Add services

			// Control tables
			Teldevex.Galrivik.DomainLayer.ProjectHandling.ControlTableManager.LoadControlTables();
			Teldevex.Galrivik.DomainLayer.ProjectHandling.ControlTableManager.AddControlTable(typeof(SpeciesClassControlTable));

			// Galrivik services
			Teldevex.Galrivik.BaseLayer.Services.ServiceManager.Instance.LoadServices();


			IForestService forestService = Teldevex.Galrivik.BaseLayer.Services.ServiceManager.Instance.GetService<IForestService>();
			forestService.IncludeInNewProjects = true;


			IResultService resultService = Teldevex.Galrivik.BaseLayer.Services.ServiceManager.Instance.GetService<IResultService>();
			resultService.IncludeInNewProjects = false;

			// Registered before the services are activated.
			Teldevex.Galrivik.BaseLayer.Services.ServiceManager.Instance.AddService(new Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram.StandWiseDiagramManager());											

			Teldevex.Galrivik.BaseLayer.Services.ServiceManager.Instance.ActivateServices();

			Teldevex.Galrivik.DomainLayer.Applications.ProgramBase.LoadCulture();


			#endregion


			#region Load project

			// convert all arguments a single string
			StringBuilder stb = new StringBuilder();
			// Arguments are rejoined with single spaces, so a project path containing spaces that
			// was split into several arguments is restored. With no arguments the name is empty
			// and no project is opened.
			foreach (string param in args)
			{
				stb.Append(param);
				stb.Append(' ');
			}

			string projFilename = stb.ToString().TrimEnd(' ');


			// project
			if (System.IO.File.Exists(projFilename))
			{


				try
				{
					Teldevex.Galrivik.DomainLayer.ProjectHandling.UI.OpenProjectCommand cmd
						= new Teldevex.Galrivik.DomainLayer.ProjectHandling.UI.OpenProjectCommand(projFilename, null);

					Teldevex.Galrivik.BaseLayer.Services.Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(cmd);

					// A command that produced no project ends the program without showing the main
					// form.
					if (cmd.Project == null)
						return;
				}
				catch (Exception ex)
				{
					// Any failure while opening is shown in an error dialog, and the program then
					// exits.
					ErrorDialog erDlg = new ErrorDialog(ex);
					erDlg.ShowDialog();
					return;
				}
			}

			#endregion


			// start application
			using (MainForm mf=new MainForm())
			{
				mf.Show();
				// Each pass processes pending window messages and renders a frame, then pauses 16
				// ms (at most about 60 passes per second) or 200 ms while minimized, until the
				// form is closed.
				while(null!=mf&&mf.Created)
				{
					Application.DoEvents();
					mf.Render();
					System.Threading.Thread.Sleep(mf.WindowState==FormWindowState.Minimized?200:16);
				}
			}

			Teldevex.Galrivik.BaseLayer.ConfigurationHandling.Configuration.Instance.Save();


			Teldevex.Galrivik.BaseLayer.Services.ServiceManager.Instance.DeactivateServices();


		}


	}
}
