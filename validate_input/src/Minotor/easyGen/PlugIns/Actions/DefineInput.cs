/*
 * Runs a three-page wizard that builds or edits one "validate" XML element for a form input on a
 * page. The caller opens it with ShowDialog (new) or ShowDialogEdit (restore an existing element),
 * passing the page document and a table of input names. The user picks an input, then a validation
 * type that brings a matching option panel to the front, then an error message. After the dialog
 * closes, the caller calls GetValidationXML, which reads the control state into the element. For
 * the unique type, LoadDatabaseXml fills databases, GetTables loads the chosen data source into
 * dom, and GetFields reads fields from dom, chained through the combo boxes' selection events.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using Minotor.easyGen.LookUpControl;

namespace Minotor.easyGen.PlugIns.Actions
{
	public class DefineInput : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the data source file most recently loaded by GetTables; GetFields queries it, so
		/// it always reflects the data source currently selected.
		/// </summary>
		private System.Xml.XmlDocument dom = new XmlDocument();
		/// <summary>
		/// The page being edited; every element GetValidationXML creates comes from this document
		/// so the caller can insert it there.
		/// </summary>
		private System.Xml.XmlDocument pageDom;
		private int currentPageId;
		private Syncfusion.Windows.Forms.Tools.WizardControl wizardControl1;
		private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
		private Syncfusion.Windows.Forms.Tools.WizardContainer wizardContainer1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.Panel pnlUnique;
		private System.Windows.Forms.ComboBox cboTable;
		private System.Windows.Forms.ComboBox cboDataSource;
		private System.Windows.Forms.ComboBox cboField;
		private System.Windows.Forms.Panel pnlLetters;
		private System.Windows.Forms.CheckBox chkIncludeChars;
		private System.Windows.Forms.TextBox txtIncludeChars;
		private System.Windows.Forms.TextBox txtNotIncludeChars;
		private System.Windows.Forms.CheckBox chkNotIncludeChars;
		private System.Windows.Forms.CheckBox chkNoSpaces;
		private System.Windows.Forms.ListBox lstFormInputs;
		private Syncfusion.Windows.Forms.Tools.WizardControlPage wizInputFields;
		private Syncfusion.Windows.Forms.Tools.WizardControlPage wizValidate;
		private Syncfusion.Windows.Forms.Tools.WizardControlPage wizError;
		private System.Windows.Forms.Panel pnlNumbers;
		private System.Windows.Forms.RadioButton rdoAnyNumber;
		private System.Windows.Forms.RadioButton rdoWholeNumber;
		private System.Windows.Forms.RadioButton rdoDecimalNumber;
		private System.Windows.Forms.Panel pnlCompare;
		private System.Windows.Forms.RadioButton rdoFormatted;
		private System.Windows.Forms.ComboBox cboFormatted;
		private System.Windows.Forms.CheckBox chkLessThan;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numLessThan;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numGreaterThan;
		private System.Windows.Forms.CheckBox chkGreaterThan;
		private System.Windows.Forms.TextBox txtError;
		private System.Windows.Forms.CheckBox chkChecked;
		private System.Windows.Forms.Panel pnlChecked;
		private System.Windows.Forms.Panel pnlDate;
		private System.Windows.Forms.ComboBox cboDateFormat;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Panel pnlBlank;
		private System.Windows.Forms.Label lblTable;
		private System.Windows.Forms.Label lblDataSource;
		private System.Windows.Forms.Label lblField;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton rdoNoDateCheck;
		private System.Windows.Forms.RadioButton rdoFutureDate;
		private System.Windows.Forms.RadioButton rdoPastDate;
		private System.Windows.Forms.RadioButton rdoDateBefore;
		private System.Windows.Forms.RadioButton rdoDateAfter;
		private System.Windows.Forms.DateTimePicker dateBefore;
		private System.Windows.Forms.DateTimePicker dateAfter;
		private System.Windows.Forms.RadioButton rdoDateBetween;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private Minotor.easyGen.LookUpControl.LookUp lookUp1;
		/// <summary>
		/// Maps a data source's display name to its dsid attribute; filled by LoadDatabaseXml and
		/// looked up by cboDataSource.Text in GetTables and GetValidationXML.
		/// </summary>
		private System.Collections.Hashtable databases = new Hashtable();
		/// <summary>
		/// Keyed by input name; each value is a string array whose element 0 is compared with
		/// "FILE" and "checkbox" and whose element 1 is written as the type. The caller's table
		/// replaces this empty one when the dialog opens.
		/// </summary>
		private System.Collections.Hashtable inputs = new Hashtable();

		public DefineInput()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Overrides the fixed help path assigned inside InitializeComponent, so it must come
			// after that call or the fixed path would stay.
			helpProvider1.HelpNamespace = Application.StartupPath + "\\Help Files\\easyGen2Help.chm";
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DefineInput));
			this.wizardControl1 = new Syncfusion.Windows.Forms.Tools.WizardControl();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.wizardContainer1 = new Syncfusion.Windows.Forms.Tools.WizardContainer();
			this.wizInputFields = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
			this.lstFormInputs = new System.Windows.Forms.ListBox();
			this.wizValidate = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
			this.pnlCompare = new System.Windows.Forms.Panel();
			this.lookUp1 = new Minotor.easyGen.LookUpControl.LookUp();
			this.pnlDate = new System.Windows.Forms.Panel();
			this.rdoDateBetween = new System.Windows.Forms.RadioButton();
			this.dateAfter = new System.Windows.Forms.DateTimePicker();
			this.dateBefore = new System.Windows.Forms.DateTimePicker();
			this.rdoDateAfter = new System.Windows.Forms.RadioButton();
			this.rdoDateBefore = new System.Windows.Forms.RadioButton();
			this.rdoPastDate = new System.Windows.Forms.RadioButton();
			this.rdoFutureDate = new System.Windows.Forms.RadioButton();
			this.rdoNoDateCheck = new System.Windows.Forms.RadioButton();
			this.cboDateFormat = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.pnlNumbers = new System.Windows.Forms.Panel();
			this.numGreaterThan = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.chkGreaterThan = new System.Windows.Forms.CheckBox();
			this.numLessThan = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.chkLessThan = new System.Windows.Forms.CheckBox();
			this.cboFormatted = new System.Windows.Forms.ComboBox();
			this.rdoFormatted = new System.Windows.Forms.RadioButton();
			this.rdoDecimalNumber = new System.Windows.Forms.RadioButton();
			this.rdoWholeNumber = new System.Windows.Forms.RadioButton();
			this.rdoAnyNumber = new System.Windows.Forms.RadioButton();
			this.cboType = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pnlBlank = new System.Windows.Forms.Panel();
			this.pnlChecked = new System.Windows.Forms.Panel();
			this.chkChecked = new System.Windows.Forms.CheckBox();
			this.pnlLetters = new System.Windows.Forms.Panel();
			this.chkNoSpaces = new System.Windows.Forms.CheckBox();
			this.txtNotIncludeChars = new System.Windows.Forms.TextBox();
			this.chkNotIncludeChars = new System.Windows.Forms.CheckBox();
			this.txtIncludeChars = new System.Windows.Forms.TextBox();
			this.chkIncludeChars = new System.Windows.Forms.CheckBox();
			this.pnlUnique = new System.Windows.Forms.Panel();
			this.cboField = new System.Windows.Forms.ComboBox();
			this.lblField = new System.Windows.Forms.Label();
			this.cboDataSource = new System.Windows.Forms.ComboBox();
			this.lblDataSource = new System.Windows.Forms.Label();
			this.cboTable = new System.Windows.Forms.ComboBox();
			this.lblTable = new System.Windows.Forms.Label();
			this.wizError = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
			this.label7 = new System.Windows.Forms.Label();
			this.txtError = new System.Windows.Forms.TextBox();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.wizardControl1.GridBagLayout)).BeginInit();
			this.wizardControl1.SuspendLayout();
			this.gradientPanel1.SuspendLayout();
			this.wizardContainer1.SuspendLayout();
			this.wizInputFields.SuspendLayout();
			this.wizValidate.SuspendLayout();
			this.pnlCompare.SuspendLayout();
			this.pnlDate.SuspendLayout();
			this.pnlNumbers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numGreaterThan)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numLessThan)).BeginInit();
			this.pnlChecked.SuspendLayout();
			this.pnlLetters.SuspendLayout();
			this.pnlUnique.SuspendLayout();
			this.wizError.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardControl1
			// 
			this.wizardControl1.BackButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.wizardControl1.BackButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.wizardControl1.BackButton.Location = new System.Drawing.Point(125, 242);
			this.wizardControl1.BackButton.Name = "backButton";
			this.wizardControl1.BackButton.Text = "<< Back";
			this.wizardControl1.Banner = this.pictureBox1;
			this.wizardControl1.BannerPanel = this.gradientPanel1;
			this.wizardControl1.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.wizardControl1.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.wizardControl1.CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.wizardControl1.CancelButton.Location = new System.Drawing.Point(280, 242);
			this.wizardControl1.CancelButton.Name = "cancelButton";
			this.wizardControl1.CancelButton.Text = "Cancel";
			this.wizardControl1.Controls.Add(this.wizardContainer1);
			this.wizardControl1.Controls.Add(this.wizardControl1.HelpButton);
			this.wizardControl1.Controls.Add(this.wizardControl1.CancelButton);
			this.wizardControl1.Controls.Add(this.wizardControl1.FinishButton);
			this.wizardControl1.Controls.Add(this.wizardControl1.NextButton);
			this.wizardControl1.Controls.Add(this.gradientPanel1);
			this.wizardControl1.Controls.Add(this.wizardControl1.BackButton);
			this.wizardControl1.Description = this.label2;
			this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizardControl1.FinishButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.wizardControl1.FinishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.wizardControl1.FinishButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.wizardControl1.FinishButton.Location = new System.Drawing.Point(280, 242);
			this.wizardControl1.FinishButton.Name = "finishButton";
			this.wizardControl1.FinishButton.Text = "Finish";
			this.wizardControl1.FinishButton.Visible = false;
			// 
			// 
			// 
			this.wizardControl1.GridBagLayout.ContainerControl = this.wizardControl1;
			this.wizardControl1.HelpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.wizardControl1.HelpButton.Location = new System.Drawing.Point(360, 242);
			this.wizardControl1.HelpButton.Name = "helpButton";
			this.wizardControl1.HelpButton.Text = "Help";
			// 
			// 
			// 
			this.wizardControl1.Location = new System.Drawing.Point(0, 0);
			this.wizardControl1.Name = "wizardControl1";
			this.wizardControl1.NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.wizardControl1.NextButton.Enabled = false;
			this.wizardControl1.NextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.wizardControl1.NextButton.Location = new System.Drawing.Point(200, 242);
			this.wizardControl1.NextButton.Name = "nextButton";
			this.wizardControl1.NextButton.Text = "Next >>";
			this.wizardControl1.SelectedWizardPage = this.wizInputFields;
			this.wizardControl1.Size = new System.Drawing.Size(440, 270);
			this.wizardControl1.TabIndex = 0;
			this.wizardControl1.Title = this.label1;
			this.wizardControl1.WizardPageContainer = this.wizardContainer1;
			this.wizardControl1.WizardPages = new Syncfusion.Windows.Forms.Tools.WizardControlPage[] {
																										  this.wizInputFields,
																										  this.wizValidate,
																										  this.wizError};
			this.wizardControl1.Help += new System.EventHandler(this.wizardControl1_Help);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(369, 4);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(61, 61);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.BackColor = System.Drawing.Color.White;
			this.gradientPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, new System.Drawing.Color[] {
																																						 System.Drawing.SystemColors.Control,
																																						 System.Drawing.Color.Empty,
																																						 System.Drawing.Color.Empty,
																																						 System.Drawing.Color.Empty,
																																						 System.Drawing.Color.Empty});
			this.gradientPanel1.BorderColor = System.Drawing.Color.Black;
			this.gradientPanel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.gradientPanel1.Controls.Add(this.pictureBox1);
			this.gradientPanel1.Controls.Add(this.label1);
			this.gradientPanel1.Controls.Add(this.label2);
			this.gradientPanel1.Location = new System.Drawing.Point(0, 0);
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.Size = new System.Drawing.Size(440, 70);
			this.gradientPanel1.TabIndex = 11;
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(10, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(51, 15);
			this.label1.TabIndex = 1;
			this.label1.Text = "Validate";
			// 
			// label2
			// 
			this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label2.Location = new System.Drawing.Point(20, 30);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(254, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Select how you want the form input field validated.";
			// 
			// wizardContainer1
			// 
			this.wizardContainer1.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.wizardContainer1.Controls.Add(this.wizInputFields);
			this.wizardContainer1.Controls.Add(this.wizValidate);
			this.wizardContainer1.Controls.Add(this.wizError);
			this.wizardContainer1.Location = new System.Drawing.Point(0, 70);
			this.wizardContainer1.Name = "wizardContainer1";
			this.wizardContainer1.Size = new System.Drawing.Size(440, 159);
			this.wizardContainer1.TabIndex = 1;
			// 
			// wizInputFields
			// 
			this.wizInputFields.BackColor = System.Drawing.SystemColors.Control;
			this.wizInputFields.BackVisible = false;
			this.wizInputFields.BorderColor = System.Drawing.Color.Black;
			this.wizInputFields.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.wizInputFields.Controls.Add(this.lstFormInputs);
			this.wizInputFields.Description = "Select the form input field to validate.";
			this.wizInputFields.FullPage = false;
			this.wizInputFields.LayoutName = "Card1";
			this.wizInputFields.Location = new System.Drawing.Point(0, 0);
			this.wizInputFields.Name = "wizInputFields";
			this.wizInputFields.NextEnabled = false;
			this.wizInputFields.NextPage = null;
			this.wizInputFields.PreviousPage = null;
			this.wizInputFields.Size = new System.Drawing.Size(440, 159);
			this.wizInputFields.TabIndex = 0;
			this.wizInputFields.Title = "Form input field";
			this.wizInputFields.PageLoad += new System.EventHandler(this.wizInputFields_PageLoad);
			// 
			// lstFormInputs
			// 
			this.helpProvider1.SetHelpKeyword(this.lstFormInputs, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.lstFormInputs, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.lstFormInputs, "A list of all the form input fields on the current page, select the input field to" +
				" validate.");
			this.lstFormInputs.Location = new System.Drawing.Point(48, 16);
			this.lstFormInputs.Name = "lstFormInputs";
			this.helpProvider1.SetShowHelp(this.lstFormInputs, true);
			this.lstFormInputs.Size = new System.Drawing.Size(256, 134);
			this.lstFormInputs.TabIndex = 0;
			this.lstFormInputs.SelectedIndexChanged += new System.EventHandler(this.lstFormInputs_SelectedIndexChanged);
			// 
			// wizValidate
			// 
			this.wizValidate.BackColor = System.Drawing.SystemColors.Control;
			this.wizValidate.BorderColor = System.Drawing.Color.Black;
			this.wizValidate.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.wizValidate.Controls.Add(this.pnlCompare);
			this.wizValidate.Controls.Add(this.pnlDate);
			this.wizValidate.Controls.Add(this.pnlNumbers);
			this.wizValidate.Controls.Add(this.cboType);
			this.wizValidate.Controls.Add(this.label3);
			this.wizValidate.Controls.Add(this.pnlBlank);
			this.wizValidate.Controls.Add(this.pnlChecked);
			this.wizValidate.Controls.Add(this.pnlLetters);
			this.wizValidate.Controls.Add(this.pnlUnique);
			this.wizValidate.Description = "Select how you want the form input field validated.";
			this.wizValidate.FullPage = false;
			this.wizValidate.LayoutName = "Card2";
			this.wizValidate.Location = new System.Drawing.Point(0, 0);
			this.wizValidate.Name = "wizValidate";
			this.wizValidate.NextEnabled = false;
			this.wizValidate.NextPage = null;
			this.wizValidate.PreviousPage = null;
			this.wizValidate.Size = new System.Drawing.Size(440, 159);
			this.wizValidate.TabIndex = 1;
			this.wizValidate.Title = "Validate";
			this.wizValidate.PageLoad += new System.EventHandler(this.wizValidate_PageLoad);
			// 
			// pnlCompare
			// 
			this.pnlCompare.Controls.Add(this.lookUp1);
			this.pnlCompare.Location = new System.Drawing.Point(0, 40);
			this.pnlCompare.Name = "pnlCompare";
			this.pnlCompare.Size = new System.Drawing.Size(440, 120);
			this.pnlCompare.TabIndex = 5;
			// 
			// lookUp1
			// 
			this.lookUp1.CurrentPageId = 0;
			this.lookUp1.Location = new System.Drawing.Point(224, 16);
			this.lookUp1.LookUpACTIONvalues = true;
			this.lookUp1.LookUpCOOKIEvalues = true;
			this.lookUp1.LookUpDOCUMENTids = false;
			this.lookUp1.LookUpGETvalues = true;
			this.lookUp1.LookUpPOSTvalues = true;
			this.lookUp1.LookUpSESSIONvalues = true;
			this.lookUp1.LookUpTEXTvalues = true;
			this.lookUp1.LookUpType = null;
			this.lookUp1.LookUpURLvalues = true;
			this.lookUp1.LookUpVARvalues = true;
			this.lookUp1.Name = "lookUp1";
			this.lookUp1.PageDom = null;
			this.lookUp1.ReturnValue = null;
			this.lookUp1.Size = new System.Drawing.Size(200, 48);
			this.lookUp1.TabIndex = 0;
			this.lookUp1.XmlLookUpValue = null;
			this.lookUp1.ValueChanged += new Minotor.easyGen.LookUpControl.ValueChangedEventHandler(this.lookUp1_ValueChanged);
			// 
			// pnlDate
			// 
			this.pnlDate.Controls.Add(this.rdoDateBetween);
			this.pnlDate.Controls.Add(this.dateAfter);
			this.pnlDate.Controls.Add(this.dateBefore);
			this.pnlDate.Controls.Add(this.rdoDateAfter);
			this.pnlDate.Controls.Add(this.rdoDateBefore);
			this.pnlDate.Controls.Add(this.rdoPastDate);
			this.pnlDate.Controls.Add(this.rdoFutureDate);
			this.pnlDate.Controls.Add(this.rdoNoDateCheck);
			this.pnlDate.Controls.Add(this.cboDateFormat);
			this.pnlDate.Controls.Add(this.label9);
			this.pnlDate.Location = new System.Drawing.Point(0, 40);
			this.pnlDate.Name = "pnlDate";
			this.pnlDate.Size = new System.Drawing.Size(440, 120);
			this.pnlDate.TabIndex = 7;
			// 
			// rdoDateBetween
			// 
			this.rdoDateBetween.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoDateBetween, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoDateBetween, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoDateBetween, "Check that the date is between the two dates entered.");
			this.rdoDateBetween.Location = new System.Drawing.Point(168, 72);
			this.rdoDateBetween.Name = "rdoDateBetween";
			this.helpProvider1.SetShowHelp(this.rdoDateBetween, true);
			this.rdoDateBetween.Size = new System.Drawing.Size(96, 16);
			this.rdoDateBetween.TabIndex = 11;
			this.rdoDateBetween.Text = "Date between";
			this.rdoDateBetween.CheckedChanged += new System.EventHandler(this.rdoDateBetween_CheckedChanged);
			// 
			// dateAfter
			// 
			this.dateAfter.Enabled = false;
			this.helpProvider1.SetHelpKeyword(this.dateAfter, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.dateAfter, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.dateAfter, "Select a date to check is after the date entered by the user.");
			this.dateAfter.Location = new System.Drawing.Point(264, 94);
			this.dateAfter.Name = "dateAfter";
			this.helpProvider1.SetShowHelp(this.dateAfter, true);
			this.dateAfter.Size = new System.Drawing.Size(160, 20);
			this.dateAfter.TabIndex = 10;
			this.dateAfter.ValueChanged += new System.EventHandler(this.dateAfter_ValueChanged);
			// 
			// dateBefore
			// 
			this.dateBefore.Enabled = false;
			this.helpProvider1.SetHelpKeyword(this.dateBefore, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.dateBefore, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.dateBefore, "Select a date to check is before the date entered by the user.");
			this.dateBefore.Location = new System.Drawing.Point(264, 46);
			this.dateBefore.Name = "dateBefore";
			this.helpProvider1.SetShowHelp(this.dateBefore, true);
			this.dateBefore.Size = new System.Drawing.Size(160, 20);
			this.dateBefore.TabIndex = 9;
			this.dateBefore.ValueChanged += new System.EventHandler(this.dateBefore_ValueChanged);
			// 
			// rdoDateAfter
			// 
			this.rdoDateAfter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoDateAfter, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoDateAfter, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoDateAfter, "Check that the date is after the date entered.");
			this.rdoDateAfter.Location = new System.Drawing.Point(168, 96);
			this.rdoDateAfter.Name = "rdoDateAfter";
			this.helpProvider1.SetShowHelp(this.rdoDateAfter, true);
			this.rdoDateAfter.Size = new System.Drawing.Size(88, 16);
			this.rdoDateAfter.TabIndex = 8;
			this.rdoDateAfter.Text = "Date is after:";
			this.rdoDateAfter.CheckedChanged += new System.EventHandler(this.rdoDateAfter_CheckedChanged);
			// 
			// rdoDateBefore
			// 
			this.rdoDateBefore.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoDateBefore, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoDateBefore, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoDateBefore, "Check that the date is before the date entered.");
			this.rdoDateBefore.Location = new System.Drawing.Point(168, 48);
			this.rdoDateBefore.Name = "rdoDateBefore";
			this.helpProvider1.SetShowHelp(this.rdoDateBefore, true);
			this.rdoDateBefore.Size = new System.Drawing.Size(96, 16);
			this.rdoDateBefore.TabIndex = 7;
			this.rdoDateBefore.Text = "Date is before:";
			this.rdoDateBefore.CheckedChanged += new System.EventHandler(this.rdoDateBefore_CheckedChanged);
			// 
			// rdoPastDate
			// 
			this.rdoPastDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoPastDate, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoPastDate, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoPastDate, "Check that the date is before the current date.");
			this.rdoPastDate.Location = new System.Drawing.Point(16, 96);
			this.rdoPastDate.Name = "rdoPastDate";
			this.helpProvider1.SetShowHelp(this.rdoPastDate, true);
			this.rdoPastDate.Size = new System.Drawing.Size(120, 16);
			this.rdoPastDate.TabIndex = 6;
			this.rdoPastDate.Text = "Date is in the past";
			// 
			// rdoFutureDate
			// 
			this.rdoFutureDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoFutureDate, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoFutureDate, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoFutureDate, "Check that the date is after the current date.");
			this.rdoFutureDate.Location = new System.Drawing.Point(16, 72);
			this.rdoFutureDate.Name = "rdoFutureDate";
			this.helpProvider1.SetShowHelp(this.rdoFutureDate, true);
			this.rdoFutureDate.Size = new System.Drawing.Size(120, 16);
			this.rdoFutureDate.TabIndex = 5;
			this.rdoFutureDate.Text = "Date is in the future";
			// 
			// rdoNoDateCheck
			// 
			this.rdoNoDateCheck.Checked = true;
			this.rdoNoDateCheck.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoNoDateCheck, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoNoDateCheck, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoNoDateCheck, "Check to not perform and validation on the date itself, i.e. don\'t check if it is " +
				"within a valid range of dates.");
			this.rdoNoDateCheck.Location = new System.Drawing.Point(16, 48);
			this.rdoNoDateCheck.Name = "rdoNoDateCheck";
			this.helpProvider1.SetShowHelp(this.rdoNoDateCheck, true);
			this.rdoNoDateCheck.Size = new System.Drawing.Size(120, 16);
			this.rdoNoDateCheck.TabIndex = 4;
			this.rdoNoDateCheck.TabStop = true;
			this.rdoNoDateCheck.Text = "No date check";
			// 
			// cboDateFormat
			// 
			this.cboDateFormat.Items.AddRange(new object[] {
															   "dd/mm/yy",
															   "dd/mm/yyyy",
															   "dd.mm.yy",
															   "dd.mm.yyyy",
															   "dd MMMM yyyy",
															   "mm/dd/yy",
															   "mm/dd/yyyy",
															   "mm.dd.yy",
															   "mm.dd.yyyy"});
			this.helpProvider1.SetHelpKeyword(this.cboDateFormat, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.cboDateFormat, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.cboDateFormat, "Enter or select from the list how the date should be formatted.");
			this.cboDateFormat.Location = new System.Drawing.Point(64, 16);
			this.cboDateFormat.Name = "cboDateFormat";
			this.helpProvider1.SetShowHelp(this.cboDateFormat, true);
			this.cboDateFormat.Size = new System.Drawing.Size(152, 21);
			this.cboDateFormat.TabIndex = 1;
			this.cboDateFormat.Text = "dd/mm/yyyy";
			this.cboDateFormat.Leave += new System.EventHandler(this.cboDateFormat_Leave);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(16, 18);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(56, 16);
			this.label9.TabIndex = 3;
			this.label9.Text = "Format:";
			// 
			// pnlNumbers
			// 
			this.pnlNumbers.Controls.Add(this.numGreaterThan);
			this.pnlNumbers.Controls.Add(this.chkGreaterThan);
			this.pnlNumbers.Controls.Add(this.numLessThan);
			this.pnlNumbers.Controls.Add(this.chkLessThan);
			this.pnlNumbers.Controls.Add(this.cboFormatted);
			this.pnlNumbers.Controls.Add(this.rdoFormatted);
			this.pnlNumbers.Controls.Add(this.rdoDecimalNumber);
			this.pnlNumbers.Controls.Add(this.rdoWholeNumber);
			this.pnlNumbers.Controls.Add(this.rdoAnyNumber);
			this.pnlNumbers.Location = new System.Drawing.Point(0, 40);
			this.pnlNumbers.Name = "pnlNumbers";
			this.pnlNumbers.Size = new System.Drawing.Size(440, 120);
			this.pnlNumbers.TabIndex = 4;
			// 
			// numGreaterThan
			// 
			this.numGreaterThan.BorderColor = System.Drawing.Color.Black;
			this.numGreaterThan.Enabled = false;
			this.helpProvider1.SetHelpKeyword(this.numGreaterThan, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.numGreaterThan, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.numGreaterThan, "The number the users entered number must be greater than.");
			this.numGreaterThan.Location = new System.Drawing.Point(352, 16);
			this.numGreaterThan.Maximum = new decimal(new int[] {
																	1410065407,
																	2,
																	0,
																	0});
			this.numGreaterThan.Name = "numGreaterThan";
			this.helpProvider1.SetShowHelp(this.numGreaterThan, true);
			this.numGreaterThan.Size = new System.Drawing.Size(72, 20);
			this.numGreaterThan.TabIndex = 8;
			this.numGreaterThan.ThemesEnabled = true;
			this.numGreaterThan.ValueChanged += new System.EventHandler(this.numGreaterThan_ValueChanged);
			// 
			// chkGreaterThan
			// 
			this.chkGreaterThan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkGreaterThan, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.chkGreaterThan, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.chkGreaterThan, "Check the number entered is greater than the number specified.");
			this.chkGreaterThan.Location = new System.Drawing.Point(256, 18);
			this.chkGreaterThan.Name = "chkGreaterThan";
			this.helpProvider1.SetShowHelp(this.chkGreaterThan, true);
			this.chkGreaterThan.Size = new System.Drawing.Size(96, 16);
			this.chkGreaterThan.TabIndex = 7;
			this.chkGreaterThan.Text = "Greater than:";
			this.chkGreaterThan.CheckedChanged += new System.EventHandler(this.chkGreaterThan_CheckedChanged);
			// 
			// numLessThan
			// 
			this.numLessThan.BorderColor = System.Drawing.Color.Black;
			this.numLessThan.Enabled = false;
			this.helpProvider1.SetHelpKeyword(this.numLessThan, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.numLessThan, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.numLessThan, "The number the users entered number must be less than.");
			this.numLessThan.Location = new System.Drawing.Point(352, 48);
			this.numLessThan.Maximum = new decimal(new int[] {
																 1410065407,
																 2,
																 0,
																 0});
			this.numLessThan.Minimum = new decimal(new int[] {
																 1,
																 0,
																 0,
																 0});
			this.numLessThan.Name = "numLessThan";
			this.helpProvider1.SetShowHelp(this.numLessThan, true);
			this.numLessThan.Size = new System.Drawing.Size(72, 20);
			this.numLessThan.TabIndex = 6;
			this.numLessThan.ThemesEnabled = true;
			this.numLessThan.Value = new decimal(new int[] {
															   1,
															   0,
															   0,
															   0});
			this.numLessThan.ValueChanged += new System.EventHandler(this.numLessThan_ValueChanged);
			// 
			// chkLessThan
			// 
			this.chkLessThan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkLessThan, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.chkLessThan, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.chkLessThan, "Check the number entered is less than the number specified.");
			this.chkLessThan.Location = new System.Drawing.Point(256, 50);
			this.chkLessThan.Name = "chkLessThan";
			this.helpProvider1.SetShowHelp(this.chkLessThan, true);
			this.chkLessThan.Size = new System.Drawing.Size(96, 16);
			this.chkLessThan.TabIndex = 5;
			this.chkLessThan.Text = "Less than:";
			this.chkLessThan.CheckedChanged += new System.EventHandler(this.chkLessThan_CheckedChanged);
			// 
			// cboFormatted
			// 
			this.cboFormatted.Enabled = false;
			this.helpProvider1.SetHelpKeyword(this.cboFormatted, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.cboFormatted, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.cboFormatted, "The style the user should enter their number in, # = 1 number, ? = 1 or more numbe" +
				"rs, any other value must be entered in the position it is in this format.");
			this.cboFormatted.Location = new System.Drawing.Point(112, 88);
			this.cboFormatted.Name = "cboFormatted";
			this.helpProvider1.SetShowHelp(this.cboFormatted, true);
			this.cboFormatted.Size = new System.Drawing.Size(144, 21);
			this.cboFormatted.TabIndex = 4;
			this.cboFormatted.Text = "#.##";
			this.cboFormatted.Leave += new System.EventHandler(this.cboFormatted_Leave);
			// 
			// rdoFormatted
			// 
			this.rdoFormatted.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoFormatted, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoFormatted, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoFormatted, "Check the user has entered a number in the formatted style.");
			this.rdoFormatted.Location = new System.Drawing.Point(16, 88);
			this.rdoFormatted.Name = "rdoFormatted";
			this.helpProvider1.SetShowHelp(this.rdoFormatted, true);
			this.rdoFormatted.Size = new System.Drawing.Size(104, 16);
			this.rdoFormatted.TabIndex = 3;
			this.rdoFormatted.Text = "Formatted like:";
			this.rdoFormatted.CheckedChanged += new System.EventHandler(this.rdoFormatted_CheckedChanged);
			// 
			// rdoDecimalNumber
			// 
			this.rdoDecimalNumber.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoDecimalNumber, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoDecimalNumber, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoDecimalNumber, "Check the user has entered a decimal number, not a whole number.");
			this.rdoDecimalNumber.Location = new System.Drawing.Point(16, 64);
			this.rdoDecimalNumber.Name = "rdoDecimalNumber";
			this.helpProvider1.SetShowHelp(this.rdoDecimalNumber, true);
			this.rdoDecimalNumber.Size = new System.Drawing.Size(136, 16);
			this.rdoDecimalNumber.TabIndex = 2;
			this.rdoDecimalNumber.Text = "A decimal number";
			this.rdoDecimalNumber.CheckedChanged += new System.EventHandler(this.rdoNum_CheckedChanged);
			// 
			// rdoWholeNumber
			// 
			this.rdoWholeNumber.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoWholeNumber, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoWholeNumber, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoWholeNumber, "Check that the user has entered a whole number, i.e. not a decimal.");
			this.rdoWholeNumber.Location = new System.Drawing.Point(16, 40);
			this.rdoWholeNumber.Name = "rdoWholeNumber";
			this.helpProvider1.SetShowHelp(this.rdoWholeNumber, true);
			this.rdoWholeNumber.Size = new System.Drawing.Size(136, 16);
			this.rdoWholeNumber.TabIndex = 1;
			this.rdoWholeNumber.Text = "A whole number";
			this.rdoWholeNumber.CheckedChanged += new System.EventHandler(this.rdoNum_CheckedChanged);
			// 
			// rdoAnyNumber
			// 
			this.rdoAnyNumber.Checked = true;
			this.rdoAnyNumber.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoAnyNumber, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.rdoAnyNumber, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.rdoAnyNumber, "Check that the user has entered a number of some description.");
			this.rdoAnyNumber.Location = new System.Drawing.Point(16, 16);
			this.rdoAnyNumber.Name = "rdoAnyNumber";
			this.helpProvider1.SetShowHelp(this.rdoAnyNumber, true);
			this.rdoAnyNumber.Size = new System.Drawing.Size(136, 16);
			this.rdoAnyNumber.TabIndex = 0;
			this.rdoAnyNumber.TabStop = true;
			this.rdoAnyNumber.Text = "Any Number";
			this.rdoAnyNumber.CheckedChanged += new System.EventHandler(this.rdoNum_CheckedChanged);
			// 
			// cboType
			// 
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Items.AddRange(new object[] {
														 "unique (not in data source)",
														 "something (any value)",
														 "numbers and letters",
														 "letters only",
														 "numbers only",
														 "a date",
														 "an e-mail address",
														 "the same as (comparison)"});
			this.helpProvider1.SetHelpKeyword(this.cboType, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.cboType, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.cboType, "Validation type, select the type of validation to perform on the currently selected" +
				" form input field.");
			this.cboType.Location = new System.Drawing.Point(224, 16);
			this.cboType.Name = "cboType";
			this.helpProvider1.SetShowHelp(this.cboType, true);
			this.cboType.Size = new System.Drawing.Size(200, 21);
			this.cboType.TabIndex = 1;
			this.cboType.SelectedIndexChanged += new System.EventHandler(this.cboType_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 18);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(208, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "The value inputted by the user must be:";
			// 
			// pnlBlank
			// 
			this.pnlBlank.Location = new System.Drawing.Point(0, 40);
			this.pnlBlank.Name = "pnlBlank";
			this.pnlBlank.Size = new System.Drawing.Size(440, 120);
			this.pnlBlank.TabIndex = 8;
			// 
			// pnlChecked
			// 
			this.pnlChecked.Controls.Add(this.chkChecked);
			this.pnlChecked.Location = new System.Drawing.Point(0, 8);
			this.pnlChecked.Name = "pnlChecked";
			this.pnlChecked.Size = new System.Drawing.Size(440, 152);
			this.pnlChecked.TabIndex = 6;
			this.pnlChecked.Visible = false;
			// 
			// chkChecked
			// 
			this.chkChecked.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkChecked.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkChecked, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.chkChecked, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.chkChecked, "Check to specify that the checkbox being validated must be checked.");
			this.chkChecked.Location = new System.Drawing.Point(16, 8);
			this.chkChecked.Name = "chkChecked";
			this.helpProvider1.SetShowHelp(this.chkChecked, true);
			this.chkChecked.Size = new System.Drawing.Size(168, 16);
			this.chkChecked.TabIndex = 0;
			this.chkChecked.Text = "Check box must be checked:";
			// 
			// pnlLetters
			// 
			this.pnlLetters.Controls.Add(this.chkNoSpaces);
			this.pnlLetters.Controls.Add(this.txtNotIncludeChars);
			this.pnlLetters.Controls.Add(this.chkNotIncludeChars);
			this.pnlLetters.Controls.Add(this.txtIncludeChars);
			this.pnlLetters.Controls.Add(this.chkIncludeChars);
			this.pnlLetters.Location = new System.Drawing.Point(0, 40);
			this.pnlLetters.Name = "pnlLetters";
			this.pnlLetters.Size = new System.Drawing.Size(440, 120);
			this.pnlLetters.TabIndex = 3;
			// 
			// chkNoSpaces
			// 
			this.chkNoSpaces.Enabled = false;
			this.chkNoSpaces.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkNoSpaces, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.chkNoSpaces, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.chkNoSpaces, "Check that no spaces are included in the text entered by the user.");
			this.chkNoSpaces.Location = new System.Drawing.Point(192, 72);
			this.chkNoSpaces.Name = "chkNoSpaces";
			this.helpProvider1.SetShowHelp(this.chkNoSpaces, true);
			this.chkNoSpaces.Size = new System.Drawing.Size(72, 16);
			this.chkNoSpaces.TabIndex = 4;
			this.chkNoSpaces.Text = "Spaces";
			// 
			// txtNotIncludeChars
			// 
			this.txtNotIncludeChars.Enabled = false;
			this.helpProvider1.SetHelpKeyword(this.txtNotIncludeChars, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.txtNotIncludeChars, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.txtNotIncludeChars, "Characters checked against the text entered by the user and must not be present.");
			this.txtNotIncludeChars.Location = new System.Drawing.Point(192, 48);
			this.txtNotIncludeChars.Name = "txtNotIncludeChars";
			this.helpProvider1.SetShowHelp(this.txtNotIncludeChars, true);
			this.txtNotIncludeChars.Size = new System.Drawing.Size(232, 20);
			this.txtNotIncludeChars.TabIndex = 3;
			this.txtNotIncludeChars.Text = "";
			// 
			// chkNotIncludeChars
			// 
			this.chkNotIncludeChars.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkNotIncludeChars, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.chkNotIncludeChars, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.chkNotIncludeChars, "Check that the text entered by the user does not contain any of the characters en" +
				"tered in the space provided.");
			this.chkNotIncludeChars.Location = new System.Drawing.Point(16, 48);
			this.chkNotIncludeChars.Name = "chkNotIncludeChars";
			this.helpProvider1.SetShowHelp(this.chkNotIncludeChars, true);
			this.chkNotIncludeChars.Size = new System.Drawing.Size(176, 16);
			this.chkNotIncludeChars.TabIndex = 2;
			this.chkNotIncludeChars.Text = "Must NOT include characters:";
			this.chkNotIncludeChars.CheckedChanged += new System.EventHandler(this.chkNotIncludeChars_CheckedChanged);
			// 
			// txtIncludeChars
			// 
			this.txtIncludeChars.Enabled = false;
			this.helpProvider1.SetHelpKeyword(this.txtIncludeChars, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.txtIncludeChars, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.txtIncludeChars, "Characters that are checked against the text entered by the user and must be pres" +
				"ent.");
			this.txtIncludeChars.Location = new System.Drawing.Point(160, 16);
			this.txtIncludeChars.Name = "txtIncludeChars";
			this.helpProvider1.SetShowHelp(this.txtIncludeChars, true);
			this.txtIncludeChars.Size = new System.Drawing.Size(232, 20);
			this.txtIncludeChars.TabIndex = 1;
			this.txtIncludeChars.Text = "";
			// 
			// chkIncludeChars
			// 
			this.chkIncludeChars.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkIncludeChars, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.chkIncludeChars, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.chkIncludeChars, "Check that the text entered by the user includes all the characters entered in t" +
				"he box provided.");
			this.chkIncludeChars.Location = new System.Drawing.Point(16, 16);
			this.chkIncludeChars.Name = "chkIncludeChars";
			this.helpProvider1.SetShowHelp(this.chkIncludeChars, true);
			this.chkIncludeChars.Size = new System.Drawing.Size(152, 16);
			this.chkIncludeChars.TabIndex = 0;
			this.chkIncludeChars.Text = "Must include characters:";
			this.chkIncludeChars.CheckedChanged += new System.EventHandler(this.chkIncludeChars_CheckedChanged);
			// 
			// pnlUnique
			// 
			this.pnlUnique.Controls.Add(this.cboField);
			this.pnlUnique.Controls.Add(this.lblField);
			this.pnlUnique.Controls.Add(this.cboDataSource);
			this.pnlUnique.Controls.Add(this.lblDataSource);
			this.pnlUnique.Controls.Add(this.cboTable);
			this.pnlUnique.Controls.Add(this.lblTable);
			this.pnlUnique.Location = new System.Drawing.Point(0, 40);
			this.pnlUnique.Name = "pnlUnique";
			this.pnlUnique.Size = new System.Drawing.Size(448, 120);
			this.pnlUnique.TabIndex = 2;
			// 
			// cboField
			// 
			this.cboField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpKeyword(this.cboField, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.cboField, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.cboField, "The field (column) which contains the values that will be checked against to ensu" +
				"re the value entered by the user is not present.");
			this.cboField.Location = new System.Drawing.Point(224, 80);
			this.cboField.Name = "cboField";
			this.helpProvider1.SetShowHelp(this.cboField, true);
			this.cboField.Size = new System.Drawing.Size(200, 21);
			this.cboField.TabIndex = 5;
			// 
			// lblField
			// 
			this.lblField.Location = new System.Drawing.Point(176, 82);
			this.lblField.Name = "lblField";
			this.lblField.Size = new System.Drawing.Size(40, 16);
			this.lblField.TabIndex = 4;
			this.lblField.Text = "Field:";
			// 
			// cboDataSource
			// 
			this.cboDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpKeyword(this.cboDataSource, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.cboDataSource, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.cboDataSource, "As your project is connected to more than one data source you must specify which" +
				" one contains the table that your are going to check the entered value in.");
			this.cboDataSource.Location = new System.Drawing.Point(224, 16);
			this.cboDataSource.Name = "cboDataSource";
			this.helpProvider1.SetShowHelp(this.cboDataSource, true);
			this.cboDataSource.Size = new System.Drawing.Size(200, 21);
			this.cboDataSource.TabIndex = 3;
			this.cboDataSource.SelectedIndexChanged += new System.EventHandler(this.cboDataSource_SelectedIndexChanged);
			// 
			// lblDataSource
			// 
			this.lblDataSource.Location = new System.Drawing.Point(144, 18);
			this.lblDataSource.Name = "lblDataSource";
			this.lblDataSource.Size = new System.Drawing.Size(72, 16);
			this.lblDataSource.TabIndex = 2;
			this.lblDataSource.Text = "Data source:";
			// 
			// cboTable
			// 
			this.cboTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpKeyword(this.cboTable, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.cboTable, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.cboTable, "The table that contains the field (column) where the values are stored.");
			this.cboTable.Location = new System.Drawing.Point(224, 48);
			this.cboTable.Name = "cboTable";
			this.helpProvider1.SetShowHelp(this.cboTable, true);
			this.cboTable.Size = new System.Drawing.Size(200, 21);
			this.cboTable.TabIndex = 1;
			this.cboTable.SelectedIndexChanged += new System.EventHandler(this.cboTable_SelectedIndexChanged);
			// 
			// lblTable
			// 
			this.lblTable.Location = new System.Drawing.Point(176, 50);
			this.lblTable.Name = "lblTable";
			this.lblTable.Size = new System.Drawing.Size(40, 16);
			this.lblTable.TabIndex = 0;
			this.lblTable.Text = "Table:";
			// 
			// wizError
			// 
			this.wizError.BackColor = System.Drawing.SystemColors.Control;
			this.wizError.BorderColor = System.Drawing.Color.Black;
			this.wizError.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.wizError.CancelOverFinish = false;
			this.wizError.Controls.Add(this.label7);
			this.wizError.Controls.Add(this.txtError);
			this.wizError.Description = "Enter the error message to display if the validation fails.";
			this.wizError.FullPage = false;
			this.wizError.LayoutName = "Card3";
			this.wizError.Location = new System.Drawing.Point(0, 0);
			this.wizError.Name = "wizError";
			this.wizError.NextPage = null;
			this.wizError.NextVisible = false;
			this.wizError.PreviousPage = null;
			this.wizError.Size = new System.Drawing.Size(440, 159);
			this.wizError.TabIndex = 2;
			this.wizError.Title = "Error Message";
			this.wizError.PageLoad += new System.EventHandler(this.wizError_PageLoad);
			// 
			// label7
			// 
			this.label7.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.label7.Location = new System.Drawing.Point(16, 104);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(360, 32);
			this.label7.TabIndex = 1;
			this.label7.Text = "You can include valid HTML characters to format the error message, i.e. <b>...</b>" +
				" for bold text or <font color=\"red\">...</font> for red text.";
			// 
			// txtError
			// 
			this.helpProvider1.SetHelpKeyword(this.txtError, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this.txtError, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.txtError, "An error message explaining that the information entered in the selected form inp" +
				"ut field is not valid, it is often useful to provide an example of valid input.");
			this.txtError.Location = new System.Drawing.Point(16, 16);
			this.txtError.Multiline = true;
			this.txtError.Name = "txtError";
			this.helpProvider1.SetShowHelp(this.txtError, true);
			this.txtError.Size = new System.Drawing.Size(408, 80);
			this.txtError.TabIndex = 0;
			this.txtError.Text = "";
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "C:\\Program Files\\Microsoft Visual Studio .NET 2003\\Common7\\IDE\\Help Files\\easyGe" +
				"n2Help.chm";
			// 
			// DefineInput
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 270);
			this.Controls.Add(this.wizardControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.helpProvider1.SetHelpKeyword(this, "Validate Form Input");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DefineInput";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Define form input to validate";
			((System.ComponentModel.ISupportInitialize)(this.wizardControl1.GridBagLayout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).EndInit();
			this.wizardControl1.ResumeLayout(false);
			this.gradientPanel1.ResumeLayout(false);
			this.wizardContainer1.ResumeLayout(false);
			this.wizInputFields.ResumeLayout(false);
			this.wizValidate.ResumeLayout(false);
			this.pnlCompare.ResumeLayout(false);
			this.pnlDate.ResumeLayout(false);
			this.pnlNumbers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numGreaterThan)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numLessThan)).EndInit();
			this.pnlChecked.ResumeLayout(false);
			this.pnlLetters.ResumeLayout(false);
			this.pnlUnique.ResumeLayout(false);
			this.wizError.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Opens the wizard for a new validation. The result is OK when Finish is pressed, because
		/// the Finish button's DialogResult is OK.
		/// </summary>
		public DialogResult ShowDialog(XmlDocument page, XmlNode xNode, int pageId, Hashtable inputs)
		{
			pageDom = page;
			currentPageId = pageId;
			lookUp1.PageDom = page;
			lookUp1.CurrentPageId = currentPageId;
			lookUp1.XmlNodeInsertAfter = xNode;
			this.inputs = inputs;

			string[] names = new string[inputs.Count];
			// Hashtable key order is arbitrary; the keys are copied into an array so AddRange can
			// take them, and Sorted then orders the items already added.
			inputs.Keys.CopyTo(names, 0);
			lstFormInputs.Items.AddRange(names);
			lstFormInputs.Sorted = true;
			
			return base.ShowDialog();
		}

		/// <summary>
		/// Restores the controls from an existing validate element, which has the shape
		/// GetValidationXML writes, then opens straight on the error page.
		/// </summary>
		public DialogResult ShowDialogEdit(XmlDocument page, XmlNode inXmlNode, int pageId, XmlNode xNode, Hashtable inputs)
		{
			pageDom = page;
			currentPageId = pageId;
			// The insert-after point is the edited node's previous sibling or, when the node is
			// its parent's first child, the parent itself.
			XmlNode prevNode = (inXmlNode.PreviousSibling == null)? inXmlNode.ParentNode: inXmlNode.PreviousSibling;
			lookUp1.PageDom = page;
			lookUp1.CurrentPageId = currentPageId;
			lookUp1.XmlNodeInsertAfter = prevNode;

			this.inputs = inputs;

			string[] names = new string[inputs.Count];
			inputs.Keys.CopyTo(names, 0);
			lstFormInputs.Items.AddRange(names);
			lstFormInputs.Sorted = true;
			// Setting the selection fires lstFormInputs_SelectedIndexChanged, which clears cboType
			// and chkChecked, so the saved check value must be restored after this line, not
			// before.
			lstFormInputs.SelectedItem = xNode.SelectSingleNode("name").InnerText;

			// For checkbox inputs, check holds a bool.ToString value such as "True"; lowercasing
			// lets it match "true". For other inputs it holds the type text.
			if(xNode.SelectSingleNode("check").InnerText.ToLower() == "true")
			{
				chkChecked.Checked = true;
			}
			else
			{
				cboType.Text = xNode.SelectSingleNode("check").InnerText;
			}
			// Runs the type handler directly so the panel and Next state are set and, for unique,
			// LoadDatabaseXml fills databases before the loop below reads it.
			cboType_SelectedIndexChanged(null, null);

			switch(cboType.Text)
			{
				case "unique (not in data source)":
					pnlUnique.BringToFront();
					// The datasource element holds the dsid value written by GetValidationXML,
					// while the combo box lists data source names, so the name mapped to that id
					// is selected.
					foreach(DictionaryEntry entry in databases)
					{
						if(entry.Value.ToString() == xNode.SelectSingleNode("condition/datasource").InnerText)
						{
							cboDataSource.Text = entry.Key.ToString();
						}
					}
					// The data source selection above has already filled cboTable through
					// GetTables, so the saved table name can be selected; that in turn fills
					// cboField through GetFields before the field is set.
					cboTable.Text = xNode.SelectSingleNode("condition/table").InnerText;
					cboField.Text = xNode.SelectSingleNode("condition/field").InnerText;
					break;

				case "numbers and letters":
				case "letters only":
					pnlLetters.BringToFront();
					// Each letter option is stored only as an optional element, so the presence of
					// the element is what turns its checkbox on; nospace carries no text.
					if(xNode.SelectSingleNode("condition/include") != null)
					{
						chkIncludeChars.Checked = true;
						txtIncludeChars.Text = xNode.SelectSingleNode("condition/include").InnerText;
					}
					if(xNode.SelectSingleNode("condition/exclude") != null)
					{
						chkNotIncludeChars.Checked = true;
						txtNotIncludeChars.Text = xNode.SelectSingleNode("condition/exclude").InnerText;
					}
					if(xNode.SelectSingleNode("condition/nospace") != null)
					{
						chkNoSpaces.Checked = true;
					}
					break;

				case "numbers only":
					pnlNumbers.BringToFront();
					// Reads the type attribute codes that GetValidationXML writes; only "custom"
					// also stores a pattern, as the element's inner text.
					switch(xNode.SelectSingleNode("condition/number").Attributes["type"].Value)
					{
						case "any":
							rdoAnyNumber.Checked = true;
							break;
						case "dec":
							rdoDecimalNumber.Checked = true;
							break;
						case "int":
							rdoWholeNumber.Checked = true;
							break;
						case "custom":
							rdoFormatted.Checked = true;
							cboFormatted.Text = xNode.SelectSingleNode("condition/number").InnerText;
							break;
					}
					if(xNode.SelectSingleNode("condition/less") != null)
					{
						chkLessThan.Checked = true;
						numLessThan.Value = decimal.Parse(xNode.SelectSingleNode("condition/less").InnerText);
					}
					if(xNode.SelectSingleNode("condition/greater") != null)
					{
						chkGreaterThan.Checked = true;
						numGreaterThan.Value = decimal.Parse(xNode.SelectSingleNode("condition/greater").InnerText);
					}
					break;

				case "a date":
					pnlDate.BringToFront();
					cboDateFormat.Text = xNode.SelectSingleNode("condition/format").InnerText;
					// Records which bounds were found. "ba" means both before and after exist,
					// which is how a between range is saved, so the between option replaces the
					// single option checked above.
					string buildString = "";
					if(xNode.SelectSingleNode("condition/before") != null)
					{
						rdoDateBefore.Checked = true;
						// Parses the short date string that GetValidationXML wrote with
						// ToShortDateString.
						dateBefore.Value = DateTime.Parse(xNode.SelectSingleNode("condition/before").InnerText);
						buildString += "b";
					}
					if(xNode.SelectSingleNode("condition/after") != null)
					{
						rdoDateAfter.Checked = true;
						dateAfter.Value = DateTime.Parse(xNode.SelectSingleNode("condition/after").InnerText);
						buildString += "a";
					}
					if(buildString == "ba")
					{
						rdoDateBetween.Checked = true;
					}
					if(xNode.SelectSingleNode("condition/future") != null)
					{
						rdoFutureDate.Checked = true;
					}
					if(xNode.SelectSingleNode("condition/past") != null)
					{
						rdoPastDate.Checked = true;
					}
					break;

				case "the same as (comparison)":
					pnlCompare.BringToFront();
					// GetValidationXML stores the lookup value as the condition's only child, so
					// FirstChild gives it back.
					lookUp1.XmlLookUpValue = xNode.SelectSingleNode("condition").FirstChild;
					break;
			}

			txtError.Text = xNode.SelectSingleNode("message").InnerText;			
			wizardControl1.SelectedPage = wizError;
			return base.ShowDialog();
		}

		/// <summary>
		/// Builds name, type, check, condition and message in that order; ShowDialogEdit reads the
		/// same paths. The element is created in pageDom but not inserted. An input must be
		/// selected and present in inputs.
		/// </summary>
		public XmlNode GetValidationXML()
		{
			// Construct the validate XML from the data entered by the user

			XmlElement validate = pageDom.CreateElement("validate");
				XmlElement name = pageDom.CreateElement("name");
				name.InnerText = lstFormInputs.SelectedItem.ToString();
				validate.AppendChild(name);

				string[] attribs = (inputs[lstFormInputs.SelectedItem.ToString()] as string[]);
				XmlElement type = pageDom.CreateElement("type");
				// File inputs always get the type "files"; every other input copies element 1 of
				// its attribute array.
				if (attribs[0].ToUpper() == "FILE")
				{
					type.InnerText = "files";
				}
				else
				{
					type.InnerText = attribs[1];
				}
				validate.AppendChild(type);

				XmlElement check = pageDom.CreateElement("check");
				// When no type is chosen, as on the checkbox page, cboType.Text is empty, so the
				// switch below matches no case and condition is written empty.
				if(attribs[0].ToLower() == "checkbox")
				{
					check.InnerText = (chkChecked.Checked).ToString();
				}
				else
				{
					check.InnerText = cboType.Text;
				}
				validate.AppendChild(check);

				XmlElement condition = pageDom.CreateElement("condition");
				switch (cboType.Text)
				{
					case "unique (not in data source)":
						XmlElement datasource = pageDom.CreateElement("datasource");
						// Stores the dsid rather than the display name; ShowDialogEdit maps it
						// back to a name through databases.
						datasource.InnerText = databases[cboDataSource.Text].ToString();
						XmlElement table = pageDom.CreateElement("table");
						table.InnerText = cboTable.Text;
						XmlElement field = pageDom.CreateElement("field");
						field.InnerText = cboField.Text;
						condition.AppendChild(datasource);
						condition.AppendChild(table);
						condition.AppendChild(field);
						break;

					case "numbers and letters":
					case "letters only":
						if(chkIncludeChars.Checked)
						{
							XmlElement include = pageDom.CreateElement("include");
							include.InnerText = txtIncludeChars.Text;
							condition.AppendChild(include);
						}
						if(chkNotIncludeChars.Checked)
						{
							XmlElement exclude = pageDom.CreateElement("exclude");
							exclude.InnerText = txtNotIncludeChars.Text;
							condition.AppendChild(exclude);
						}
						if(chkNoSpaces.Checked)
						{
							XmlElement nospace = pageDom.CreateElement("nospace");
							condition.AppendChild(nospace);
						}
						break;

					case "numbers only":
						XmlElement number = pageDom.CreateElement("number");
						// The four radio buttons share one panel, so at most one is checked and
						// only that one sets the type attribute.
						if(rdoAnyNumber.Checked){number.SetAttribute("type","any");}
						if(rdoDecimalNumber.Checked){number.SetAttribute("type","dec");}
						if(rdoWholeNumber.Checked){number.SetAttribute("type","int");}
						if(rdoFormatted.Checked){number.SetAttribute("type","custom"); number.InnerText = cboFormatted.Text;}
						condition.AppendChild(number);
						if(chkLessThan.Checked)
						{
							XmlElement less = pageDom.CreateElement("less");
							less.InnerText = numLessThan.Value.ToString();
							condition.AppendChild(less);
						}
						if(chkGreaterThan.Checked)
						{
							XmlElement greater = pageDom.CreateElement("greater");
							greater.InnerText = numGreaterThan.Value.ToString();
							condition.AppendChild(greater);
						}
						break;

					case "a date":
						XmlElement format = pageDom.CreateElement("format");
						format.InnerText = cboDateFormat.Text;
						condition.AppendChild(format);
						// The between option writes both after and before, which ShowDialogEdit
						// recognises as the "ba" case. Dates are short date strings in the current
						// culture.
						if(rdoDateAfter.Checked)
						{
							XmlElement after = pageDom.CreateElement("after");
							after.InnerText = dateAfter.Value.ToShortDateString();
							condition.AppendChild(after);
						}
						if(rdoDateBetween.Checked)
						{
							XmlElement after = pageDom.CreateElement("after");
							after.InnerText = dateAfter.Value.ToShortDateString();
							condition.AppendChild(after);
							XmlElement before = pageDom.CreateElement("before");
							before.InnerText = dateBefore.Value.ToShortDateString();
							condition.AppendChild(before);
						}
						if(rdoDateBefore.Checked)
						{
							XmlElement before = pageDom.CreateElement("before");
							before.InnerText = dateBefore.Value.ToShortDateString();
							condition.AppendChild(before);
						}
						if(rdoFutureDate.Checked)
						{
							XmlElement future = pageDom.CreateElement("future");
							condition.AppendChild(future);
						}
						if(rdoPastDate.Checked)
						{
							XmlElement past = pageDom.CreateElement("past");
							condition.AppendChild(past);
						}
						break;

					case "the same as (comparison)":
						// Copies the lookup's XML in as the condition's only child.
						condition.InnerXml = lookUp1.XmlLookUpValue.OuterXml;
						break;
				}
				validate.AppendChild(condition);
				XmlElement message = pageDom.CreateElement("message");
				message.InnerText = txtError.Text;
				validate.AppendChild(message);

			return validate;
		}

		/// <summary>
		/// Fills databases and cboDataSource from the project's data source list. It returns false
		/// after a warning when no data source file could be found.
		/// </summary>
		private bool LoadDatabaseXml()
		{
			// Load databases into cboDataSource

			databases.Clear();
			cboDataSource.Items.Clear();
			string datasourcePath;
			XmlDocument tmpXmlDoc;
			string name;
			// Each datasource node's text is a file path; entries whose file does not exist are
			// skipped.
			foreach(XmlNode xnode in Preq.ProjectDom.SelectNodes("/project/datasources/datasource"))
			{
				datasourcePath = xnode.InnerText;
				if(File.Exists(datasourcePath))
				{
					tmpXmlDoc = new XmlDocument();
					tmpXmlDoc.Load(datasourcePath);
					name = tmpXmlDoc.SelectSingleNode("/datasource/name").InnerText;
					cboDataSource.Items.Add(name);
					// Hashtable.Add throws ArgumentException if two data source files have the
					// same name.
					databases.Add(name, xnode.Attributes["dsid"].Value);
				}
			}
			// No databases in the list, lets warn the user!
			if(databases.Count < 1)
			{
				MessageBox.Show("Your project is not currently connected to any data sources!\nUse the Project > Data Source Manager to associate this project with one or more data sources before attempting to validate form inputs by unique values.", "No Data Sources", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			// if there is more than one database lets display a combo box so they can select it
			cboDataSource.SelectedIndex = 0;
			// The selection made above fires cboDataSource_SelectedIndexChanged, which loads the
			// tables. With only one source there is no choice to make, so the combo box and its
			// label are hidden.
			if(cboDataSource.Items.Count < 2)
			{
				lblDataSource.Visible = false;
				cboDataSource.Visible = false;
			}
			return true;
		}

		/// <summary>
		/// Loads the selected data source file into dom, which GetFields later reads, and lists its
		/// table names in tables.
		/// </summary>
		private void GetTables(ComboBox tables)
		{
			// Get all the tables from this data source into cboTable
			dom.Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid='" + databases[cboDataSource.Text].ToString() + "']").InnerText);
			tables.Items.Clear();
			foreach(XmlNode xnode in dom.SelectNodes("/datasource/tables/table/name"))
			{
				tables.Items.Add(xnode.InnerText);
			}
			// Selecting the first table fires cboTable_SelectedIndexChanged, which runs GetFields,
			// so filling the tables also fills the fields.
			if(tables.Items.Count > 0)
			{
				tables.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Lists in fields the fields of the table named in tables, read from dom, so GetTables
		/// must have loaded dom first.
		/// </summary>
		private void GetFields(ComboBox tables, ComboBox fields)
		{
			// Get all the fields from this table into cboField
			fields.Items.Clear();
			// The table is matched by the text of its name child, with tables.Text placed inside
			// the quotes of the XPath.
			foreach(XmlNode xnode in dom.SelectNodes("/datasource/tables/table[name='" + tables.Text + "']/fields/field"))
			{
				fields.Items.Add(xnode.InnerText);
			}
			if(fields.Items.Count > 0)
			{
				fields.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Shows the option panel for the chosen type. Next is enabled for every type except the
		/// comparison type, which needs a lookup value first.
		/// </summary>
		private void cboType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			wizValidate.NextEnabled = true;
			switch(cboType.Text)
			{
				case "unique (not in data source)":
					if(LoadDatabaseXml())
					{
						pnlUnique.BringToFront();
					}
					else
					{
						pnlBlank.Visible = true;
						// Clearing the selection after a failed load keeps "unique" from being
						// chosen without a data source; the page is then set as with no type.
						cboType.SelectedIndex = -1;
						wizValidate_PageLoad(null, null);
					}
					break;

				case "something (any value)":
				case "an e-mail address":
					pnlBlank.BringToFront();
					break;

				case "numbers and letters":
				case "letters only":
					pnlLetters.BringToFront();
					break;

				case "numbers only":
					pnlNumbers.BringToFront();
					break;


				case "a date":
					pnlDate.BringToFront();
					break;

				case "the same as (comparison)":
					// The comparison type allows Next only once lookUp1 holds a non-empty value;
					// lookUp1_ValueChanged updates this afterwards.
					if(lookUp1.ReturnValue != null && lookUp1.ReturnValue.Length > 0)
					{
						wizValidate.NextEnabled = true;
					}
					else
					{
						wizValidate.NextEnabled = false;
					}
					pnlCompare.BringToFront();
					break;
			}
		}

		private void chkIncludeChars_CheckedChanged(object sender, System.EventArgs e)
		{
			txtIncludeChars.Enabled = chkIncludeChars.Checked;
		}

		private void chkNotIncludeChars_CheckedChanged(object sender, System.EventArgs e)
		{
			txtNotIncludeChars.Enabled = chkNotIncludeChars.Checked;
			// The no-spaces option applies only together with the exclude list, so it is enabled
			// and disabled with it.
			chkNoSpaces.Enabled = chkNotIncludeChars.Checked;
		}

		private void rdoFormatted_CheckedChanged(object sender, System.EventArgs e)
		{
			cboFormatted.Enabled = rdoFormatted.Checked;
			// Forwards to rdoNum_CheckedChanged so the bound boxes take the decimal places that
			// match the pattern.
			rdoNum_CheckedChanged(sender, e);
		}

		private void chkLessThan_CheckedChanged(object sender, System.EventArgs e)
		{
			numLessThan.Enabled = chkLessThan.Checked;
		}

		private void chkGreaterThan_CheckedChanged(object sender, System.EventArgs e)
		{
			numGreaterThan.Enabled = chkGreaterThan.Checked;
		}

		private void cboTable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			GetFields(cboTable, cboField);
		}

		private void cboDataSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			GetTables(cboTable);
		}

		/// <summary>
		/// With no type chosen, Next stays disabled unless the input is a checkbox, in which case
		/// the checkbox panel replaces the blank one. When the page is reached through the failed
		/// unique branch, this also undoes the Next enabling done by the handler.
		/// </summary>
		private void wizValidate_PageLoad(object sender, System.EventArgs e)
		{
			if(cboType.SelectedIndex < 0)
			{
				pnlChecked.Visible = false;
				pnlBlank.BringToFront();
				wizValidate.NextEnabled = false;
				// Guards the lookup so an input name missing from inputs leaves the page blank
				// instead of reading a null array.
				if (inputs.ContainsKey(lstFormInputs.SelectedItem.ToString()))
				{
					string[] attribs = (inputs[lstFormInputs.SelectedItem.ToString()] as string[]);
					if(attribs[0].ToLower() == "checkbox")
					{
						pnlChecked.Visible = true;
						pnlChecked.BringToFront();
						wizValidate.NextEnabled = true;
					}
				}
			}
			else
			{
				wizValidate.NextEnabled = true;
			}
		}

		private void wizError_PageLoad(object sender, System.EventArgs e)
		{
			// Fills in a default only when the box is empty, so an edited or restored message
			// survives moving back and forth. For example, input "email" with type "an e-mail
			// address" gives "email must be an e-mail address!".
			if(txtError.Text.Length < 1)
			{
				if(cboType.Text != string.Empty)
				{
					txtError.Text = lstFormInputs.SelectedItem.ToString() + " must be " + cboType.Text + "!";
				}
				else if(chkChecked.Checked)
				{
					txtError.Text = lstFormInputs.SelectedItem.ToString() + " must be checked!";
				}
			}
		}

		private void lstFormInputs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A new input invalidates the previous choice, so both the checkbox and the type are
			// reset. Clearing SelectedIndex as well as Text makes wizValidate_PageLoad treat the
			// type as unchosen.
			chkChecked.Checked = false;
			cboType.Text = "";
			cboType.SelectedIndex = -1;
			// Any selection, including the one made by ShowDialogEdit, allows moving on from the
			// first page.
			wizInputFields.NextEnabled = true;
		}

		private void rdoDateBefore_CheckedChanged(object sender, System.EventArgs e)
		{
			dateBefore.Enabled = rdoDateBefore.Checked;
		}

		private void rdoDateBetween_CheckedChanged(object sender, System.EventArgs e)
		{
			// Between uses both pickers, so both are enabled together.
			dateAfter.Enabled = rdoDateBetween.Checked;
			dateBefore.Enabled = rdoDateBetween.Checked;
			if(rdoDateBetween.Checked)
			{
				// Forces the after date below the before date as soon as the range is chosen.
				dateBefore_ValueChanged(sender, e);
			}
		}

		private void rdoDateAfter_CheckedChanged(object sender, System.EventArgs e)
		{
			dateAfter.Enabled = rdoDateAfter.Checked;
		}

		private void numGreaterThan_ValueChanged(object sender, System.EventArgs e)
		{
			// Keeps greater strictly below less by raising less. For example, with less at 5,
			// setting greater to 5 makes less 6. The cascading event then finds the rule already
			// holds and stops.
			if(numGreaterThan.Value >= numLessThan.Value)
			{
				numLessThan.Value = numGreaterThan.Value + 1;
			}
		}

		private void numLessThan_ValueChanged(object sender, System.EventArgs e)
		{
			// Mirror of the rule above: with greater at 3, setting less to 3 makes greater 2.
			if(numLessThan.Value <= numGreaterThan.Value)
			{
				numGreaterThan.Value = numLessThan.Value - 1;
			}
		}

		private void cboFormatted_Leave(object sender, System.EventArgs e)
		{
			// The pattern matters only when the formatted option is chosen; an empty pattern is
			// reset to "#.##" and focus returns to the box.
			if(rdoFormatted.Checked)
			{
				if(cboFormatted.Text.Length < 1)
				{
					MessageBox.Show("You must enter an expression to validate the numbers format by!", "No format specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					cboFormatted.Text = "#.##";
					cboFormatted.Focus();
				}
				else
				{
					// A dot in the pattern gives the bound boxes one decimal place: "#.##" gives 1
					// and "###" gives 0.
					numGreaterThan.DecimalPlaces = (cboFormatted.Text.IndexOf(".") > -1)? 1: 0;
					numLessThan.DecimalPlaces = (cboFormatted.Text.IndexOf(".") > -1)? 1: 0;
				}
			}
		}

		private void cboDateFormat_Leave(object sender, System.EventArgs e)
		{
			if(cboDateFormat.Text.Length < 1)
			{
				MessageBox.Show("You must enter an expression to validate the date format by!", "No format specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// An empty date format falls back to the first item in the list.
				cboDateFormat.SelectedIndex = 0;
				cboDateFormat.Focus();
			}
		}

		private void dateBefore_ValueChanged(object sender, System.EventArgs e)
		{
			// Compares calendar dates only and keeps after one day earlier than before. For
			// example, before and after both on the 10th makes after the 9th.
			if(dateBefore.Value.Date <= dateAfter.Value.Date)
			{
				dateAfter.Value = dateBefore.Value.Subtract(TimeSpan.FromDays(1));
			}
		}

		private void dateAfter_ValueChanged(object sender, System.EventArgs e)
		{
			// Mirror of dateBefore_ValueChanged: after and before both on the 10th moves before to
			// the 11th. Both handlers run even while the pickers are disabled.
			if(dateAfter.Value.Date >= dateBefore.Value.Date)
			{
				dateBefore.Value = dateAfter.Value.AddDays(1);
			}
		}

		private void lookUp1_ValueChanged(object sender, Minotor.easyGen.LookUpControl.ValueChangedEventArgs e)
		{
			// Next on the validate page follows whether the lookup now holds a non-empty value.
			if(e.Value.Length > 0)
			{
				wizValidate.NextEnabled = true;
			}
			else
			{
				wizValidate.NextEnabled = false;
			}		
		}

		private void wizInputFields_PageLoad(object sender, System.EventArgs e)
		{
			// The page starts with Next disabled, so returning to it with an input already
			// selected has to enable Next again.
			if(lstFormInputs.SelectedIndex > -1)
			{
				wizInputFields.NextEnabled = true;
			}
		}

		private void rdoNum_CheckedChanged(object sender, System.EventArgs e)
		{
			// Chooses decimal places by the sender's control Name, not by its Checked state, so
			// renaming these radio buttons changes the behaviour.
			switch(((RadioButton)sender).Name)
			{
				case "rdoDecimalNumber":
					numGreaterThan.DecimalPlaces = 1;
					numLessThan.DecimalPlaces = 1;
					break;
				case "rdoAnyNumber":
				case "rdoWholeNumber":
					numGreaterThan.DecimalPlaces = 0;
					numLessThan.DecimalPlaces = 0;
					break;
				case "rdoFormatted":
					numGreaterThan.DecimalPlaces = (cboFormatted.Text.IndexOf(".") > -1)? 1: 0;
					numLessThan.DecimalPlaces = (cboFormatted.Text.IndexOf(".") > -1)? 1: 0;
					break;
			}
		}

		private void wizardControl1_Help(object sender, System.EventArgs e)
		{
			// Opens the help file at the keyword index, using the HelpNamespace that the
			// constructor set.
			Help.ShowHelp(this, helpProvider1.HelpNamespace, HelpNavigator.KeywordIndex, "Validate Form Input");
		}

	}
}
