using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Minotor.easyGen.Export
{
	/// <summary>
	/// Lets the user tick the project pages to export.
	/// </summary>
	public class Selection : System.Windows.Forms.Form
	{
		/// <summary>
		/// The page id of each line in lstPages, by index.
		/// </summary>
		private ArrayList pageIds = new ArrayList();

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox lstPages;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Selection()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			string id, name;
			foreach (XmlNode node in Preq.ProjectDom.SelectNodes("/project/pages/page"))
			{
				id = node.Attributes["id"].Value;
				// A page whose file cannot be read is listed by its file.
				name = node.InnerText;
				try
				{
					name = Preq.GetPageName(int.Parse(id));
				}
				catch {}
				this.pageIds.Add(id);
				this.lstPages.Items.Add(name);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lstPages = new System.Windows.Forms.CheckedListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(272, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Pages to export:";
			// 
			// lstPages
			// 
			this.lstPages.CheckOnClick = true;
			this.lstPages.Location = new System.Drawing.Point(8, 24);
			this.lstPages.Name = "lstPages";
			this.lstPages.Size = new System.Drawing.Size(272, 184);
			this.lstPages.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(112, 216);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(200, 216);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// Selection
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(288, 248);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.lstPages,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Selection";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Pages";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The ids of the ticked pages; set, it ticks the pages whose ids it holds.
		/// </summary>
		public ArrayList SelectedPages
		{
			get
			{
				ArrayList pages = new ArrayList();
				foreach (int index in this.lstPages.CheckedIndices)
				{
					pages.Add(this.pageIds[index]);
				}
				return pages;
			}
			set
			{
				for (int i = 0; i < this.pageIds.Count; i++)
				{
					this.lstPages.SetItemChecked(i, value.Contains(this.pageIds[i]));
				}
			}
		}
	}
}
