/*
 * Runs an export on a worker thread while this dialog shows its progress. The caller sets the
 * write-only properties and then calls ShowDialog. Load hands those settings, two stop events and
 * the form itself to an Exporter and starts its Run on a new thread. The worker calls back through
 * the five public delegates. The finished flag, set in ThreadFinished, decides whether the button
 * returns OK or Cancel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Minotor.easyGen.Export
{
	/// <summary>
	/// Shows an export while Exporter.Run works on a worker thread. The worker reports through the
	/// m_Delegate... fields, called with Invoke so they run on this form's thread.
	/// </summary>
	public class Progress : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each is bound in the constructor to the private method of matching name; the worker
		/// reaches them through the form reference passed in Load.
		/// </summary>
		public DelegateAddString m_DelegateAddString;
		public DelegateCaption m_DelegateCaption;
		public DelegateProgressIncrease m_DelegateProgressIncrease;
		public DelegateProgressMaximum m_DelegateProgressMaximum;
		public DelegateThreadFinished m_DelegateThreadFinished;

		/// <summary>
		/// Export settings, read once when the form loads, so they must be set before ShowDialog.
		/// </summary>
		private ArrayList selectedPages = new ArrayList();
		private string exportTo = "";
		private bool exportDatabase = false;
		private bool exportLinked = false;
		private bool updateHyperlinks = false;
		private bool autoClose = false;
		/// <summary>
		/// Set when the worker has run to its end, errors or not.
		/// </summary>
		private bool finished = false;

		/// <summary>
		/// Cancel sets m_EventStop to ask the worker to stop and waits on m_EventStopped for its
		/// answer; both are created in Load.
		/// </summary>
		private ManualResetEvent m_EventStop;
		private ManualResetEvent m_EventStopped;
		private Thread m_WorkerThread;
		/// <summary>
		/// The brush of each line in lstDetails, by index.
		/// </summary>
		private ArrayList brushes = new ArrayList();

		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.ListBox lstDetails;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Progress()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.m_DelegateAddString = new DelegateAddString(this.AddString);
			this.m_DelegateCaption = new DelegateCaption(this.Caption);
			this.m_DelegateProgressIncrease = new DelegateProgressIncrease(this.ProgressIncrease);
			this.m_DelegateProgressMaximum = new DelegateProgressMaximum(this.ProgressMaximum);
			this.m_DelegateThreadFinished = new DelegateThreadFinished(this.ThreadFinished);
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
			this.lblCaption = new System.Windows.Forms.Label();
			this.lstDetails = new System.Windows.Forms.ListBox();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblCaption
			// 
			this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption.Location = new System.Drawing.Point(8, 8);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(432, 16);
			this.lblCaption.TabIndex = 0;
			this.lblCaption.Text = "Please wait...";
			// 
			// lstDetails
			// 
			this.lstDetails.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lstDetails.HorizontalScrollbar = true;
			this.lstDetails.ItemHeight = 14;
			this.lstDetails.Location = new System.Drawing.Point(8, 32);
			this.lstDetails.Name = "lstDetails";
			this.lstDetails.Size = new System.Drawing.Size(432, 172);
			this.lstDetails.TabIndex = 1;
			this.lstDetails.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstDetails_DrawItem);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 208);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(432, 16);
			this.progressBar1.TabIndex = 2;
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(360, 232);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// Progress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(448, 264);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.progressBar1,
																		  this.lstDetails,
																		  this.lblCaption});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Progress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Exporting";
			this.Load += new System.EventHandler(this.Progress_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		public ArrayList SelectedPages
		{
			set
			{
				this.selectedPages = value;
			}
		}

		public string ExportTo
		{
			set
			{
				this.exportTo = value;
			}
		}

		public bool ExportDatabase
		{
			set
			{
				this.exportDatabase = value;
			}
		}

		public bool ExportLinked
		{
			set
			{
				this.exportLinked = value;
			}
		}

		public bool UpdateHyperlinks
		{
			set
			{
				this.updateHyperlinks = value;
			}
		}

		/// <summary>
		/// Closes the form with OK as soon as the export has run to its end.
		/// </summary>
		public bool AutoClose
		{
			set
			{
				this.autoClose = value;
			}
		}
		#endregion

		private void Progress_Load(object sender, System.EventArgs e)
		{
			this.m_EventStop = new ManualResetEvent(false);
			this.m_EventStopped = new ManualResetEvent(false);

			Exporter exporter = new Exporter(this.m_EventStop, this.m_EventStopped, this, this.selectedPages, this.exportTo, this.exportDatabase, this.exportLinked, this.updateHyperlinks);
			this.m_WorkerThread = new Thread(new ThreadStart(exporter.Run));
			// As a background thread it does not keep the process alive if the program exits
			// mid-export.
			this.m_WorkerThread.IsBackground = true;
			this.m_WorkerThread.Start();
		}

		#region Delegate targets
		private void AddString(string s, Brush b)
		{
			// The brush goes in before the item because adding the item can raise DrawItem, which
			// reads brushes at the same index.
			this.brushes.Add(b);
			this.lstDetails.Items.Add(s);
			Graphics g = this.lstDetails.CreateGraphics();
			int width = (int)g.MeasureString(s, this.lstDetails.Font).Width + 8;
			g.Dispose();
			// The extent only grows: a 120-pixel line after a 300-pixel one leaves it at 308.
			if (width > this.lstDetails.HorizontalExtent)
			{
				this.lstDetails.HorizontalExtent = width;
			}
			this.lstDetails.TopIndex = this.lstDetails.Items.Count - 1;
		}

		private void Caption(string s, Color c)
		{
			this.lblCaption.Text = s;
			this.lblCaption.ForeColor = c;
		}

		private void ProgressIncrease()
		{
			// Calls past Maximum are ignored, since ProgressBar throws when Value is set beyond
			// Maximum.
			if (this.progressBar1.Value < this.progressBar1.Maximum)
			{
				this.progressBar1.Value++;
			}
		}

		private void ProgressMaximum(int v)
		{
			// Value is reset first, so a maximum of 12 needs 12 ProgressIncrease calls to fill the
			// bar from empty.
			this.progressBar1.Value = 0;
			this.progressBar1.Maximum = v;
		}

		private void ThreadFinished()
		{
			this.finished = true;
			this.progressBar1.Value = this.progressBar1.Maximum;
			this.btnCancel.Text = "Close";
			// Assigning DialogResult closes the modal form and ShowDialog returns OK; otherwise
			// the button now reads Close and returns OK when clicked.
			if (this.autoClose)
			{
				this.DialogResult = DialogResult.OK;
			}
		}
		#endregion

		private void lstDetails_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// Index is -1 when the list box draws with no item, and brushes has nothing at that
			// index.
			if (e.Index < 0)
			{
				return;
			}
			e.DrawBackground();
			e.Graphics.DrawString(this.lstDetails.Items[e.Index].ToString(), e.Font, (Brush)this.brushes[e.Index], e.Bounds.X, e.Bounds.Y);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if (!this.finished)
			{
				// The worker checks the stop event between pages. It reports through Invoke, so
				// messages are pumped while waiting for it to stop or to end.
				this.m_EventStop.Set();
				// Checks every 100 ms until the thread has died or set m_EventStopped. DoEvents
				// lets a pending ThreadFinished run, so a worker that ends instead of stopping
				// sets finished and the dialog returns OK.
				while (this.m_WorkerThread.IsAlive && !this.m_EventStopped.WaitOne(100, false))
				{
					Application.DoEvents();
				}
			}
			this.DialogResult = (this.finished ? DialogResult.OK : DialogResult.Cancel);
		}
	}
}
