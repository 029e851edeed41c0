/*
 * Dialog whose name box and colour button hold the series values; callers set SeriesName and
 * SeriesColor before showing it and read them back after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Diagram
{
	/// <summary>
	/// Asks for the name and colour under which a data series is saved.
	/// </summary>
	public class CopySeriesDialog : Form
	{
		private Label lblName;
		private TextBox txtName;
		private Label lblColor;
		private Button btnColor;
		private Button btnOK;
		private Button btnCancel;

		/// <summary>
		/// Creates the dialog.
		/// </summary>
		public CopySeriesDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Name of the series, as in the name box.
		/// </summary>
		public string SeriesName
		{
			get { return txtName.Text; }
			set { txtName.Text = value; }
		}

		/// <summary>
		/// Colour of the series, shown by the colour button.
		/// </summary>
		public Color SeriesColor
		{
			// The button's back colour is the stored value; UseVisualStyleBackColor is false so
			// that colour shows.
			get { return btnColor.BackColor; }
			set { btnColor.BackColor = value; }
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				// The picker opens on the current colour.
				dialog.Color = SeriesColor;
				// Cancelling the picker leaves the earlier colour in place.
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					SeriesColor = dialog.Color;
				}
			}
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblColor = new System.Windows.Forms.Label();
			this.btnColor = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 15);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(60, 20);
			this.lblName.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(78, 12);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(200, 20);
			this.txtName.TabIndex = 0;
			// 
			// lblColor
			// 
			this.lblColor.Location = new System.Drawing.Point(12, 45);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(60, 20);
			this.lblColor.Text = "Colour:";
			// 
			// btnColor
			// 
			this.btnColor.Location = new System.Drawing.Point(78, 41);
			this.btnColor.Name = "btnColor";
			this.btnColor.Size = new System.Drawing.Size(50, 23);
			this.btnColor.TabIndex = 1;
			this.btnColor.UseVisualStyleBackColor = false;
			this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(122, 78);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(203, 78);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// CopySeriesDialog
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(290, 113);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblColor);
			this.Controls.Add(this.btnColor);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CopySeriesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save data series";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
