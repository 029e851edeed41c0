using Teldevex.Galrivik.BaseLayer.CommandHandling;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;

using System.Windows.Forms;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Table
{
	/// <summary>
	/// Opens the form for selecting table columns and reloads the table on OK.
	/// </summary>
	public class OpenTableColumnsFormCommand : CommandBase
	{
		private TablePanel _tablePanel;


		public OpenTableColumnsFormCommand(TablePanel tablePanel)
		{
			_tablePanel = tablePanel;
		}

		/// <summary>
		/// The table is only reloaded when the column form closes with OK; cancelling leaves it
		/// unchanged.
		/// </summary>
		public override void Do()
		{
			SelectTableColumnsForm frm = new SelectTableColumnsForm();
			DialogResult res = frm.ShowDialog();
			frm.Dispose();
			if (res == DialogResult.OK) 
			{
				_tablePanel.LoadData();
			}
		}
	}
}
