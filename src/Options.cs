/*
 * Lets the user edit the raw text of a map file. Load reads the whole file at XmlFilePath into a
 * multiline box, and the OK click writes the box back to that file. The caller must set
 * XmlFilePath before the dialog is shown, because Load reads the path only once.
 */
using System.Windows.Forms;

namespace Map
{
	/// <summary>
	/// Shows the text of the map at XmlFilePath for editing. OK writes it back, Cancel writes
	/// nothing. With no XmlFilePath the box stays empty and OK writes nothing.
	/// </summary>
	public class Options : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtXml;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;
		public string XmlFilePath = "";

		public Options()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.txtXml = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtXml
			// 
			this.txtXml.AcceptsReturn = true;
			this.txtXml.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtXml.Location = new System.Drawing.Point(8, 8);
			this.txtXml.Multiline = true;
			this.txtXml.Name = "txtXml";
			this.txtXml.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtXml.Size = new System.Drawing.Size(576, 312);
			this.txtXml.TabIndex = 0;
			this.txtXml.Text = "";
			this.txtXml.WordWrap = false;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(424, 328);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(508, 328);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// Options
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(592, 360);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtXml);
			this.Name = "Options";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.Load += new System.EventHandler(this.Options_Load);
			this.ResumeLayout(false);
		}

		private void Options_Load(object sender, System.EventArgs e)
		{
			if (XmlFilePath != "")
			{
				txtXml.Text = Utility.GetTextFile(XmlFilePath);
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (XmlFilePath != "")
			{
				// Button.OnClick raises Click while the dialog is still open, so the file is
				// rewritten before ShowDialog returns OK to the caller.
				Utility.CreateTextFile(XmlFilePath, txtXml.Text);
			}
		}
	}
}
