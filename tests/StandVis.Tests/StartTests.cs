using System.Linq;
using System.Windows.Forms;
using Teldevex.Galrivik.BaseLayer.Projects;
using Teldevex.Galrivik.BaseLayer.Services;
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
				Assert.True(App.MenuItem(mf.MainMenuStrip, "Table").Visible);
			});
			Assert.Null(Service<IProjectService>.Get().ActiveProject);
		}
	}
}
