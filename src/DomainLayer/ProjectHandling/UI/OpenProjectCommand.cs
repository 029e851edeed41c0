using System.Windows.Forms;
using Teldevex.Galrivik.BaseLayer.CommandHandling;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.BaseLayer.Services;

namespace Teldevex.Galrivik.DomainLayer.ProjectHandling.UI
{
	/// <summary>
	/// Reads a project file and makes it the active project. Without a file name the user picks
	/// one; cancelling leaves <see cref="Project"/> null.
	/// </summary>
	public class OpenProjectCommand : CommandBase
	{
		private readonly string _fileName;
		private readonly IWin32Window _owner;

		public OpenProjectCommand(string fileName, IWin32Window owner)
		{
			_fileName = fileName;
			_owner = owner;
		}

		public Project Project { get; private set; }

		public override void Do()
		{
			string fileName = _fileName;
			if (fileName == null)
			{
				using (OpenFileDialog dialog = new OpenFileDialog())
				{
					dialog.Filter = "Project (*.xml)|*.xml|All files (*.*)|*.*";
					if (dialog.ShowDialog(_owner) != DialogResult.OK)
						return;
					fileName = dialog.FileName;
				}
			}
			Project = Project.Load(fileName);
			Service<IProjectService>.Get().ActiveProject = Project;
		}
	}
}
