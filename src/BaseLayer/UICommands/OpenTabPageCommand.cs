using System;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Controls;
using Teldevex.Galrivik.BaseLayer.CommandHandling;

namespace Teldevex.Galrivik.BaseLayer.UICommands
{
	/// <summary>
	/// Opens a page holding a control in the tabbed groups.
	/// </summary>
	public class OpenTabPageCommand : CommandBase
	{
		private TabbedGroups _tabbedGroups;
		private string _title;
		private GetControl _getControl;
		private bool _select;
		private bool _allowDuplicate;

		/// <summary>
		/// Creates the command. <paramref name="select"/> selects the new page;
		/// <paramref name="allowDuplicate"/> allows a second page of the same title.
		/// </summary>
		public OpenTabPageCommand(TabbedGroups tabbedGroups, string title, GetControl getControl, bool select, bool allowDuplicate)
		{
			if (tabbedGroups == null)
				throw new ArgumentNullException("tabbedGroups");
			if (getControl == null)
				throw new ArgumentNullException("getControl");
			_tabbedGroups = tabbedGroups;
			_title = title;
			_getControl = getControl;
			_select = select;
			_allowDuplicate = allowDuplicate;
		}

		/// <summary>
		/// Selects the open page of that title when duplicates are not allowed (getControl is then
		/// not called); otherwise adds a page holding getControl's control docked Fill.
		/// </summary>
		public override void Do()
		{
			if (!_allowDuplicate)
			{
				foreach (TabPage page in _tabbedGroups.TabPages)
				{
					if (page.Text == _title)
					{
						_tabbedGroups.SelectedTab = page;
						return;
					}
				}
			}

			Control control = _getControl();
			TabPage newPage = new TabPage(_title);
			control.Dock = DockStyle.Fill;
			newPage.Controls.Add(control);
			_tabbedGroups.TabPages.Add(newPage);
			if (_select)
				_tabbedGroups.SelectedTab = newPage;
		}
	}
}
